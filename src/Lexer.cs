/*
 * Turns formula source text into tokens. Next skips whitespace and both comment forms, then
 * dispatches on the first character. Digits go to ReadDigit, quotes go to the two string readers,
 * word characters go to ReadIdent and then the Globals lookups, and anything else goes to
 * ReadOperator. Characters come from the base class's ReaderRead and ReaderPeek. ReadDigit and
 * both string readers share the base's sb buffer and clear it first. Bad input records an error
 * through errors.Error but still yields a token, so lexing carries on.
 */
using System;
using System.IO;
using System.Globalization;
using BRITEZA.IndexCenterCore.Common;
namespace BRITEZA.IndexCenterCore
{
    sealed class Lexer : AbstractLexer
    {
        const int MAX_IDENTIFIER_LENGTH = 512;
        char[] identBuffer = new char[MAX_IDENTIFIER_LENGTH];
        public Lexer(TextReader reader)
            : base(reader)
        {
        }

        /// <summary>
        /// Loops until a token is produced; whitespace, line ends and comments continue the loop.
        /// At end of input it returns ENDFILE with empty text at the current column, not Col - 1.
        /// </summary>
        protected override Token Next()
        {
            int ch;

            while ((ch = ReaderRead()) != -1)
            {
                char ch1;
                Token token;
                switch (ch)
                {
                    case '\t':
                        continue;
                    case '\n':
                    case '\r':
                        HandleLineEnd((char)ch);
                        continue;
                    case ' ':
                        continue;
                    case '/':
                        // Only peeks, so a lone slash is handed to ReadOperator as DIV, while a
                        // second slash starts a comment that runs to the end of the line.
                        int peek = ReaderPeek();
                        if (peek == '/')
                        {
                            ReadSingleLineComment();
                            continue;
                        }
                        token = ReadOperator('/');
                        break;
                    case '\"':
                        token = ReadInvokeString();
                        break;
                    case '{':
                        ReadMultiLineComment();
                        continue;
                    case '\'':
                        token = ReadString();
                        break;
                    default:
                        ch1 = (char)ch;
                        if (Char.IsDigit(ch1))
                        {
                            // Col - 1 is the start column because the first digit has already been
                            // read.
                            token = ReadDigit(ch1, Col - 1);
                        }
                        else if (Char.IsLetter(ch1) || (ch1 == '_') || !IsSeperator(ch1))  //支持汉字
                        {
                            int x = Col - 1;
                            int line = Line;

                            // The word is compared in uppercase. A TokenList hit gives a keyword
                            // token with no text, a FunctionsDefList hit gives FUNNAME, and
                            // anything else gives ID, so abc and ABC are the same identifier. The
                            // keyword lookup comes first, so a function alias spelled like a
                            // keyword never becomes FUNNAME.
                            string s = ReadIdent(ch1);
                            TokenType type;
                            if (Globals.TokenList.TryGetValue(s.ToUpper(), out type))
                            {
                                return new Token(type, x, line);
                            }
                            else
                            {
                                if (Globals.FunctionsDefList.ContainsKey(s.ToUpper()))
                                {
                                    return new Token(TokenType.FUNNAME, x, line, s.ToUpper());
                                }
                                else
                                {
                                    return new Token(TokenType.ID, x, line, s.ToUpper());
                                }
                            }                            
                        }
                        else
                        {
                            token = ReadOperator(ch1);
                        }
                        break;
                }
                if (token != null)
                {
                    return token;
                }
            }
            return new Token(TokenType.ENDFILE, Col, Line, String.Empty);
        }







        /// <summary>
        /// Collects ch and each following character that IsIdentifierPart accepts. Each character
        /// is peeked before it is consumed, so the first character outside the word stays unread
        /// for the next token.
        /// </summary>
        private string ReadIdent(char ch)
        {
            int next;
            int pos = 1;
            identBuffer[0] = ch;

            while (IsIdentifierPart((next = ReaderPeek())))
            {
                ReaderRead();
                if (pos < MAX_IDENTIFIER_LENGTH)
                {
                    identBuffer[pos++] = (char)next;
                }
                else
                {
                    // At the length limit it reports one error, then consumes the rest of the word
                    // so it is not lexed as a second identifier. Example: a 600-character name
                    // gives one error and a 512-character name.
                    errors.Error(Line, Col, String.Format("Identifier too long"));
                    // read away rest of the identifier
                    while (IsIdentifierPart(ReaderPeek()))
                    {
                        ReaderRead();
                    }
                    break;
                }
            }

            return new string(identBuffer, 0, pos);


        }

        /// <summary>
        /// Reads an integer, decimal, exponent or hexadecimal literal starting at ch and returns a
        /// NUM token holding both the source text and a float. Example: 12.5e3 collects 12, then
        /// .5, then e3, and parses as 12500. A failed conversion records an error and yields 0, so
        /// the parser still sees a number.
        /// </summary>
        private Token ReadDigit(char ch, int x)
        {
            int line = Line;
            sb.Length = 0;
            sb.Append(ch);
            string radix = null;
            bool hex = false;
            bool real = false;
            // ReaderPeek returns -1 at end of input. Cast to char that becomes U+FFFF, which is
            // not a digit, dot or exponent letter, so the digit loops and the checks below stop
            // there.
            char nextChar = (char)ReaderPeek();
            // A leading dot comes from ReadOperator for input such as .5; the literal is then real
            // and collects only the digits after the dot.
            if (ch == '.')
            {
                real = true;
                while (char.IsDigit((char)ReaderPeek()))
                {
                    sb.Append((char)ReaderRead());
                }
                nextChar = (char)ReaderPeek();
            }
            else if (ch == '0' && (nextChar == 'x' || nextChar == 'X'))
            {
                // Consumes the x and clears sb, which drops the leading 0. Example: 0x1F leaves sb
                // as 1F, parses as 31 and keeps 0x1F as source text; 0x alone records an error and
                // reads as 0.
                ReaderRead();

                sb.Length = 0;
                while (IsHex((char)ReaderPeek()))
                {
                    sb.Append((char)ReaderRead());
                }
                if (sb.Length == 0)
                {
                    sb.Append('0');
                    errors.Error(line, x, "非法16进制数字字符");
                }
                hex = true;
                radix = "0x";
                nextChar = (char)ReaderPeek();
            }
            else
            {
                while (char.IsDigit((char)ReaderPeek()))
                {
                    sb.Append((char)ReaderRead());
                }
                nextChar = (char)ReaderPeek();
            }

            // The dot is consumed before the next character is checked, so 3 followed by a dot and
            // a non-digit records an error and yields 3, with the dot gone. After hex digits the
            // fraction is still appended after its error, and the whole text is then parsed as a
            // decimal float.
            if (nextChar == '.')
            {
                ReaderRead();
                nextChar = (char)ReaderPeek();
                if (!char.IsDigit(nextChar))
                {
                    errors.Error(line, x, String.Format("错误的数字字符"));                    
                }
                else
                {
                    real = true;
                    if (hex)
                    {
                        errors.Error(line, x, String.Format("不允许出现16进制小数数字字符"));
                    }
                    sb.Append('.');
                    while (char.IsDigit((char)ReaderPeek()))
                    {
                        sb.Append((char)ReaderRead());
                    }
                    nextChar = (char)ReaderPeek();
                }
            }

            // An exponent makes the literal real even with no digits after it, so 1e fails float
            // parsing and yields 0 with an error.
            if (nextChar == 'e' || nextChar == 'E')
            {
                real = true;
                sb.Append((char)ReaderRead());
                nextChar = (char)ReaderPeek();
                if (nextChar == '-' || nextChar == '+')
                {
                    sb.Append((char)ReaderRead());
                }
                while (char.IsDigit((char)ReaderPeek()))
                {
                    sb.Append((char)ReaderRead());
                }
                nextChar = (char)ReaderPeek();
            }

            string digit = sb.ToString();
            // This local string hides the base member of the same name; it puts back the 0x prefix
            // that was dropped from sb.
            string originalValue = radix + digit;
            if (real)
            {
                float d;
                if (float.TryParse(digit, NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                {
                    return new Token(TokenType.NUM, x, line, originalValue, d);
                }
                else
                {
                    errors.Error(line, x, String.Format("{0} 无法转化为数字", digit));
                    return new Token(TokenType.NUM, x, line, originalValue, 0.0f);
                }
            }
            else
            {
                float value;
                if (hex)
                {
                    uint d;
                    if (!uint.TryParse(digit, NumberStyles.HexNumber, null, out d))
                    {

                        errors.Error(line, x, String.Format("{0} 无法转化为16进制数字", digit));
                        return new Token(TokenType.NUM, x, line, originalValue, 0.0f);
                    }
                    value = (float)d;
                }
                else
                {
                    // Integer literals parse as float with the current culture. Precision beyond
                    // float's 24-bit mantissa is lost, so 16777217 reads as 16777216.
                    if (!float.TryParse(digit, NumberStyles.Integer, null, out value))
                    {
                        errors.Error(line, x, String.Format("{0} 无法转化为10进制数字", digit));
                        return new Token(TokenType.NUM, x, line, originalValue, 0.0f);
                    }
                }
                return new Token(TokenType.NUM, x, line, originalValue, value);
            }
        }

        /// <summary>
        /// Reads a single-quoted string without escape sequences. The token value is the text
        /// between the quotes, and the second argument keeps the quotes. A newline or end of input
        /// ends the string early with an error, and the partial text is still returned.
        /// </summary>
        private Token ReadString()
        {
            int x = Col - 1;
            int line = Line;
            sb.Length = 0;
            originalValue.Length = 0;
            originalValue.Append('\'');
            bool closed = false; int ch;
            while ((ch = ReaderRead()) != -1)
            {
                char c = (char)ch;
                if (c == '\'')
                {
                    closed = true;
                    originalValue.Append('\'');
                    break;
                }
                if (c == '\n')
                {
                    errors.Error(line, x, String.Format("字符串里不允许出现换行符"));
                    break;
                }
                originalValue.Append(c);
                sb.Append(c);
            }
            // The loop also stops on a closing quote or a newline, so both conditions are needed;
            // only running out of input gets this error.
            if (!closed && ch == -1)
            {
                errors.Error(line, x, String.Format("字符串中出现文件终结符"));
            }
            return new Token(TokenType.STRING, x, line, sb.ToString(), originalValue.ToString());
        }

        /// <summary>
        /// Same rules as ReadString but for double quotes. The value is uppercased while the source
        /// text keeps its case, so "Ma" and "MA" give the same value.
        /// </summary>
        private Token ReadInvokeString()
        {
            int x = Col - 1;
            int line = Line;
            sb.Length = 0;
            originalValue.Length = 0;
            originalValue.Append('"');
            bool closed = false; int ch;
            while ((ch = ReaderRead()) != -1)
            {
                char c = (char)ch;
                if (c == '"')
                {
                    closed = true;
                    originalValue.Append('"');
                    break;
                }
                if (c == '\n')
                {
                    errors.Error(line, x, String.Format("字符串里不允许出现换行符"));
                    break;
                }

                originalValue.Append(c);
                sb.Append(c);
            }
            if (!closed && ch == -1)
            {
                errors.Error(line, x, String.Format("字符串中出现文件终结符"));
            }
            return new Token(TokenType.INVOKESTRING, x, line, sb.ToString().ToUpper(), originalValue.ToString());
        }

        /// <summary>
        /// Maps a symbol to a token, peeking one character for the two-character forms. :=, &lt;=,
        /// &lt;&gt; and &gt;= consume their second character, while a lone : is OUTPUT and a lone
        /// &lt; is LT. A single &amp; or |, and any character not matched here, gives ERROR_TOKEN
        /// without recording an error.
        /// </summary>
        private Token ReadOperator(char ch)
        {
            int x = Col - 1;
            int line = Line;
            int peek;
            switch (ch)
            {
                case '+':
                    return new Token(TokenType.PLUS, x, line);
                case '-':
                    return new Token(TokenType.MINUS, x, line);
                case '*':
                    return new Token(TokenType.MUL, x, line);
                case '/':
                    return new Token(TokenType.DIV, x, line);
                case '&':
                    int nextChar = ReaderPeek();
                    if (nextChar == '&')
                    {
                        ReaderRead();
                        return new Token(TokenType.AND, x, line);
                    }
                    else
                    {
                        return new Token(TokenType.ERROR_TOKEN, x, line);
                    }
                case '|':
                    int next = ReaderPeek();
                    if (next == '|')
                    {
                        ReaderRead();
                        return new Token(TokenType.OR, x, line);
                    }
                    else
                    {
                        return new Token(TokenType.ERROR_TOKEN, x, line);
                    }
                case '=':
                    return new Token(TokenType.EQ, x, line);
                case ':':
                    int nextChar1 = ReaderPeek();
                    if (nextChar1 == '=')
                    {
                        ReaderRead();
                        return new Token(TokenType.ASSIGN, x, line);
                    }
                    else
                    {
                        return new Token(TokenType.OUTPUT, x, line);
                    }
                case '<':
                    int next1 = ReaderPeek();
                    switch (next1)
                    {
                        case '=':
                            ReaderRead();
                            return new Token(TokenType.LTEQ, x, line);
                        case '>':
                            ReaderRead();
                            return new Token(TokenType.NEQ, x, line);
                        default:
                            return new Token(TokenType.LT, x, line);
                    }

                case '>':
                    int c2 = ReaderPeek();
                    if (c2 == (int)'=')
                    {
                        ReaderRead();
                        return new Token(TokenType.GTEQ, x, line);
                    }
                    else
                    {
                        return new Token(TokenType.GT, x, line);
                    }
                case ';':
                    return new Token(TokenType.SEMI, x, line);
                case ',':
                    return new Token(TokenType.COMMA, x, line);
                case '.':
                    peek = ReaderPeek();
                    // peek > 0 excludes the -1 end-of-input value. A digit after the dot makes
                    // ".5" a number instead of a DOT token.
                    if (peek > 0 && Char.IsDigit((char)peek))
                        return ReadDigit('.', Col - 1);
                    return new Token(TokenType.DOT, x, line);
                case ')':
                    return new Token(TokenType.RPAREN, x, line);
                case '(':
                    return new Token(TokenType.LPAREN, x, line);
                case ']':
                    return new Token(TokenType.RIDX, x, Line);
                case '[':
                    return new Token(TokenType.LIDX, x, Line);
                default:
                    return new Token(TokenType.ERROR_TOKEN, x, line);

            }
        }

        private void ReadSingleLineComment()
        {
            SkipToEOL();
        }


        /// <summary>
        /// Skips to the first closing brace without nesting, so in {a {b} c} lexing resumes at c}.
        /// Without a closing brace it consumes the rest of the input and reports nothing.
        /// </summary>
        private void ReadMultiLineComment()
        {
            int ch;
            while ((ch = ReaderRead()) != -1)
            {
                char c = (char)ch;
                if (c == '}')
                {
                    return;
                }
            }
        }
    }
}
