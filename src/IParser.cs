/*
 * Declares the parser contract: it owns a lexer and an error list, registers parameters with a
 * default value and bounds, fills ComplieUnit through Parse, and can parse a single expression.
 */
using System;

namespace BRITEZA.IndexCenterCore
{
    public enum SupportedLanguage
    {
        FS=0
    }
    public enum InvokeStringType
    {
        WITHDOLLAR = 0, WITHPOUND = 1, WITHDOT = 2, WITHDOT_AND_POUND = 3, WITHNOTHING = 4
    }
    public interface IParser:IDisposable
    {
        Errors Errors
        {
            get;
        }
        ILexer Lexer
        {
            get;
        }
        IComplieUnit ComplieUnit
        {
            get;
        }
        void AddParameter(string name, float defval, float min, float max);
        void Parse();
        Expression ParseExpression();
    }
}
