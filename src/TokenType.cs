/*
 * Token kinds are numbered in declaration order from 0; NO_KIND_TOKEN is an alias of ERROR_TOKEN,
 * so the two compare equal.
 */
namespace BRITEZA.IndexCenterCore
{
    public enum TokenType
    {
        ERROR_TOKEN=0, ENDFILE, IF, THEN, ELSE, DO, WHILE, BREAK, CONTINUE, BEGIN, END, FOR, TO, DOWNTO, VARIABLE,INPUT,REFLINE, INVOKESTRING, FUNNAME, ID, NUM, OUTPUT, ASSIGN, EQ, GT, LT, GTEQ, LTEQ, NEQ, PLUS, MINUS, MUL, DIV, LPAREN, RPAREN, SEMI, LIDX, RIDX,AND,OR,COMMA,STRING,DOT,NOT,
        NO_KIND_TOKEN = ERROR_TOKEN
    }
}
