/*
 * Maps the script language's keywords and symbols to integer token codes and back, and hands out
 * one shared IAccessCore. Keywords turns a keyword's text into its code through a lookup table
 * that is filled once. Tokens holds the codes as constants and turns a code back into the text it
 * stands for. IAccessCoreFactory creates its accessor on the first request and reuses it after
 * that.
 */
using System;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// Provides an enumeration of all available keywords in our script language.
    /// </summary>
    public class Keywords
    {
        /// <summary>
        /// Each keyword's position here is its code. The 17 entries line up with Tokens.IF through
        /// Tokens.FALSE, so inserting or reordering one shifts codes that Tokens hardcodes.
        /// </summary>
        static readonly string[] keywordList = new string[]{ 
                                                "IF", "THEN", "ELSE", "ENDIF", "DO", "WHILE", "ENDWHILE", 
                                                "BREAK", "CONTINUE", "VAR", "RES", "PARA", "CODE", "END",
                                                "NAMESPACE","TRUE","FALSE"
                                            };
        static LookupTable keywords;

        /// <summary>
        /// Runs once, before the class is first used, and stores each keyword against its index,
        /// e.g. "ELSE" against 2.
        /// </summary>
        static Keywords()
        {
            // A case-sensitive table: keywords are looked up as they are written.
            keywords = new LookupTable(true);
            for (int i = 0; i < keywordList.Length; i++)
            {
                keywords[keywordList[i]] = i;
            }
        }

        /// <summary>
        /// Returns the code stored for the keyword, e.g. "WHILE" gives 5, which equals
        /// Tokens.WHILE.
        /// </summary>
        public static int GetToken(string keyword)
        {
            return (int)keywords[keyword];
        }
    }

    public class IAccessCoreFactory
    {
        static IAccessCore accessor = null;

        /// <summary>
        /// The first call creates an AccessCore and keeps it in the static field; every later call
        /// returns that same object.
        /// </summary>
        public static IAccessCore GetInstance()
        {
            if (accessor == null)
            {
                accessor = new AccessCore();
            }
            return accessor;
        }
    }

    public sealed class Tokens
    {
        /// <summary>
        /// Indexed by token code. Codes 0 to 16 are the keywords in lower case, 17 to 37 are the
        /// operators and punctuation, and 38 to 42 are names in angle brackets for token kinds with
        /// no fixed spelling. Its 43 entries match MaxToken.
        /// </summary>
        static string[] tokenList = new string[]{
													 "if", "then", "else", "endif", "do", "while", "endwhile", 
													 "break", "continue", "var", "res", "para", "code", "end", 
													 "namespace", "true", "false",
                                                     "=", "+", "-", "*", "/", "(", ")", ";", 
                                                     ",","[","]","&","|","==",">","<",">=","<=","<>","!",".",
                                                     "<EOF>","<Identifier>","<Funname>","<Num>", "<String>"
                                                 };

        // the 43 tokens
        public const int IF = 0;
        public const int THEN = 1;
        public const int ELSE = 2;
        public const int ENDIF = 3;
        public const int DO = 4;
        public const int WHILE = 5;
        public const int ENDWHILE = 6;
        public const int BREAK = 7;
        public const int CONTINUE = 8;
        public const int VAR = 9;
        public const int RES = 10;
        public const int PARA = 11;
        public const int CODE = 12;
        public const int END = 13;
        public const int NAMESPACE = 14;
        public const int TRUE = 15;
        public const int FALSE = 16;
        public const int ASSIGN = 17;
        public const int PLUS = 18;
        public const int MINUS = 19;
        public const int MUL = 20;
        public const int DIV = 21;
        public const int LPAREN = 22;
        public const int RPAREN = 23;
        public const int SEMI = 24;
        public const int COMMA = 25;
        public const int LIDX = 26;
        public const int RIDX = 27;
        public const int AND = 28;
        public const int OR = 29;
        public const int EQ = 30;
        public const int GT = 31;
        public const int LT = 32;
        public const int GTEQ = 33;
        public const int LTEQ = 34;
        public const int NEQ = 35;
        public const int NOT = 36;
        public const int DOT = 37;
        public const int ENDFILE = 38;
        public const int ID = 39;
        public const int FUNNAME = 40;
        public const int NUM = 41;
        public const int STRING = 42;
        public const int MaxToken = 43;

        /// <summary>
        /// Looks the code up in tokenList, e.g. GTEQ (33) gives "&gt;=" and ID gives
        /// "&lt;Identifier&gt;". A code below 0, or at MaxToken or above, throws
        /// NotSupportedException.
        /// </summary>
        public static string GetTokenString(int token)
        {
            if (token >= 0 && token < tokenList.Length)
            {
                return tokenList[token];
            }
            else
            {
                throw new NotSupportedException("Unknown token:" + token);
            }
        }

        public Tokens(){}
    }
}
