/*
 * Describes a disposable token stream that collects errors, looks ahead with StartPeek and Peek,
 * and rewinds to an earlier token with BackToToken.
 */
using System;

namespace BRITEZA.IndexCenterCore
{
    public interface ILexer:IDisposable
    {
        Errors Errors
        {
            get;
        }

        Token LastToken
        {
            get;
        }

        Token CurrentToken
        {
            get;
        }
        void StartPeek();
        Token Peek();
        Token NextToken();
        void BackToToken(Token pre);
    }
}
