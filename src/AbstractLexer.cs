using System;
using System.IO;
using System.Text;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// Base lexer: reads the text, keeps Line and Col (both 1-based, Col one past the character
    /// just read) and links the tokens through Token.next, so that the parser can look ahead
    /// (StartPeek/Peek) and go back to a token already read (BackToToken).
    /// </summary>
    public abstract class AbstractLexer : ILexer
    {
        private TextReader reader;
        private int line = 1;
        private int col = 1;
        protected Errors errors = new Errors();
        protected StringBuilder sb = new StringBuilder();
        protected StringBuilder originalValue = new StringBuilder();
        private Token lastToken;
        private Token curToken;
        private Token peekToken;

        protected AbstractLexer(TextReader reader)
        {
            this.reader = reader;
        }

        protected int Line
        {
            get { return line; }
        }

        protected int Col
        {
            get { return col; }
        }

        public Errors Errors
        {
            get { return errors; }
        }

        public Token LastToken
        {
            get { return lastToken; }
        }

        public Token CurrentToken
        {
            get { return curToken; }
        }

        /// <summary>
        /// 读取下一个词法单元。A token read before by Peek is taken from the chain, not read again.
        /// </summary>
        public Token NextToken()
        {
            if (curToken == null)
            {
                curToken = Next();
            }
            else
            {
                lastToken = curToken;
                if (curToken.next == null)
                {
                    curToken.next = Next();
                }
                curToken = curToken.next;
            }
            return curToken;
        }

        public void StartPeek()
        {
            peekToken = curToken;
        }

        /// <summary>
        /// Returns the token after the last one peeked, without moving CurrentToken.
        /// </summary>
        public Token Peek()
        {
            if (peekToken.next == null)
            {
                peekToken.next = Next();
            }
            peekToken = peekToken.next;
            return peekToken;
        }

        /// <summary>
        /// Makes pre, a token already read, the current token again.
        /// </summary>
        public void BackToToken(Token pre)
        {
            curToken = pre;
        }

        protected abstract Token Next();

        /// <summary>
        /// Reads one character and moves the position; a line ends at \n, or at a \r not followed
        /// by \n, so that lines stay counted inside comments and strings too.
        /// </summary>
        protected int ReaderRead()
        {
            int ch = reader.Read();
            if (ch == '\n' || (ch == '\r' && reader.Peek() != '\n'))
            {
                line++;
                col = 1;
            }
            else if (ch != -1)
            {
                col++;
            }
            return ch;
        }

        protected int ReaderPeek()
        {
            return reader.Peek();
        }

        /// <summary>
        /// ch, a \r or \n, is already read; the \n of a \r\n pair is taken with it.
        /// </summary>
        protected void HandleLineEnd(char ch)
        {
            if (ch == '\r' && ReaderPeek() == '\n')
            {
                ReaderRead();
            }
        }

        /// <summary>
        /// Skips to the end of the line, leaving the line end for Next to read.
        /// </summary>
        protected void SkipToEOL()
        {
            int ch;
            while ((ch = ReaderPeek()) != -1 && ch != '\n' && ch != '\r')
            {
                ReaderRead();
            }
        }

        /// <summary>
        /// White space, operators, punctuation, quotes and braces separate tokens; letters, digits,
        /// '_' and other characters such as Chinese ones make identifiers.
        /// </summary>
        protected bool IsSeperator(char ch)
        {
            return ch != '_' && (Char.IsWhiteSpace(ch) || Char.IsControl(ch) || Char.IsPunctuation(ch) || Char.IsSymbol(ch));
        }

        protected bool IsIdentifierPart(int ch)
        {
            return ch != -1 && !IsSeperator((char)ch);
        }

        protected bool IsHex(char ch)
        {
            return Uri.IsHexDigit(ch);
        }

        public void Dispose()
        {
            if (reader != null)
            {
                reader.Dispose();
                reader = null;
            }
        }
    }
}
