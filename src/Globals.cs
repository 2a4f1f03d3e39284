/*
 * Holds the language's static lookup tables, built once by the static constructor before the class
 * is first used. Keyword and operator spellings map to token types, and every function alias maps
 * to its FUNC_DEF from CommonDefinition. Each definition's first alias is then looked up by
 * reflection as a public static method, and a fast invoker is built for it. The named parameter
 * check method is cached as well. The lexer reads TokenList and FunctionsDefList to classify
 * words. The properties return the live dictionaries themselves, so callers can change them.
 */
using System.Collections.Generic;
using System.Reflection;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IDataProvision;

namespace BRITEZA.IndexCenterCore
{
    public delegate object FastInvokeHandler(object target, object[] parameters);
    sealed class Globals
    {
        /// <summary>
        /// Starts empty; nothing in this class adds to it.
        /// </summary>
        static Dictionary<string, IComplieUnit> global_symTable = new Dictionary<string, IComplieUnit>();
        /// <summary>
        /// Word keys are uppercase because the lexer uppercases a word before looking it up here,
        /// which makes keywords case-insensitive. AND and &amp;&amp; map to the same type, and so
        /// do OR and ||.
        /// </summary>
        static Dictionary<string, TokenType> tokenList = new Dictionary<string, TokenType>();
        /// <summary>
        /// Keyed by the first alias only. A Functions entry holds null when no matching method
        /// exists, and then FunctionExeDic has no entry for that name.
        /// </summary>
        static Dictionary<string, MethodInfo> functionList = new Dictionary<string, MethodInfo>();
        static Dictionary<string, FUNC_DEF> functions_def = new Dictionary<string, FUNC_DEF>();
        /// <summary>
        /// Holds the same eighteen words as the word keys of tokenList; keep the two in step when
        /// adding a keyword.
        /// </summary>
        static List<string> keywordList = new List<string>();
        static Dictionary<string, MethodInfo> param_check_fun = new Dictionary<string, MethodInfo>();
        
        /// <summary>
        /// Maps a first alias to the delegate Util.GetMethodInvoker built for its method; a
        /// FastInvokeHandler takes a target and an object array of arguments.
        /// </summary>
        static Dictionary<string, FastInvokeHandler> functionExeDic = new Dictionary<string, FastInvokeHandler>();
        /// <summary>
        /// Starts null; nothing in this class assigns it.
        /// </summary>
        public static IDataProvider dataProvider=null;
        static Globals()
        {
            #region 初始化tokenList
            //初始化tokenList
            tokenList.Add("IF", TokenType.IF);
            tokenList.Add("THEN", TokenType.THEN);
            tokenList.Add("ELSE", TokenType.ELSE);
            tokenList.Add("WHILE", TokenType.WHILE);
            tokenList.Add("DO", TokenType.DO);
            tokenList.Add("BREAK", TokenType.BREAK);
            tokenList.Add("CONTINUE", TokenType.CONTINUE);
            tokenList.Add("BEGIN", TokenType.BEGIN);
            tokenList.Add("END", TokenType.END);
            tokenList.Add("VARIABLE", TokenType.VARIABLE);
            tokenList.Add("FOR", TokenType.FOR);
            tokenList.Add("TO", TokenType.TO);
            tokenList.Add("DOWNTO", TokenType.DOWNTO);
            tokenList.Add("INPUT", TokenType.INPUT);
            tokenList.Add("NOT", TokenType.NOT);
            tokenList.Add("AND", TokenType.AND);
            tokenList.Add("OR", TokenType.OR);
            tokenList.Add("REFLINE", TokenType.REFLINE);
            tokenList.Add(",", TokenType.COMMA);
            tokenList.Add(";", TokenType.SEMI);
            tokenList.Add("+", TokenType.PLUS);
            tokenList.Add("-", TokenType.MINUS);
            tokenList.Add("*", TokenType.MUL);
            tokenList.Add("/", TokenType.DIV);
            tokenList.Add("&&", TokenType.AND);
            tokenList.Add("||", TokenType.OR);
            tokenList.Add(">", TokenType.GT);
            tokenList.Add("<", TokenType.LT);
            tokenList.Add(">=", TokenType.GTEQ);
            tokenList.Add("<=", TokenType.LTEQ);
            tokenList.Add("<>", TokenType.NEQ);
            tokenList.Add("=", TokenType.EQ);
            tokenList.Add(":=", TokenType.ASSIGN);
            tokenList.Add(":", TokenType.OUTPUT);
            tokenList.Add("(", TokenType.LPAREN);
            tokenList.Add(")", TokenType.RPAREN);
            tokenList.Add("[", TokenType.LIDX);
            tokenList.Add("]", TokenType.RIDX);
            tokenList.Add(".", TokenType.DOT);
            #endregion
            #region 初始化关键字
            keywordList.Add("IF");
            keywordList.Add("THEN");
            keywordList.Add("ELSE");
            keywordList.Add("WHILE");
            keywordList.Add("DO");
            keywordList.Add("BREAK");
            keywordList.Add("CONTINUE");
            keywordList.Add("AND");
            keywordList.Add("OR");
            keywordList.Add("NOT");
            keywordList.Add("BEGIN");
            keywordList.Add("END");
            keywordList.Add("FOR");
            keywordList.Add("TO");
            keywordList.Add("DOWNTO");
            keywordList.Add("VARIABLE");
            keywordList.Add("INPUT");
            keywordList.Add("REFLINE");
            #endregion

            #region 初始化函数定义
            // Registers a definition under every alias in FunctionNames. This loop has no try, so
            // an alias repeated anywhere in FunctionsDefintion makes Dictionary.Add throw and the
            // type initializer fail.
            for (int i = 0; i < CommonDefinition.FunctionsDefintion.Length; i++)
            {
                FUNC_DEF def = CommonDefinition.FunctionsDefintion[i];
                //添加函数名字及参数列表
                for (int j = 0; j < def.FunctionNames.Length; j++)
                {
                    functions_def.Add(def.FunctionNames[j], def);
                }
               
            }
            #endregion
            #region 初始化函数指针
            // Methods are looked up by the first alias only, so that name must match a public
            // static method exactly. An exception skips only the rest of that definition; later
            // definitions still get their method, invoker and check function.
            for (int i = 0; i < CommonDefinition.FunctionsDefintion.Length; i++)
            {
                try
                {
                    string name = CommonDefinition.FunctionsDefintion[i].FunctionNames[0];
                    
                    // The function type chooses the class to reflect on: painting functions come
                    // from PaintingFunctions, and every other type comes from Functions.
                    if (functions_def[name].FunctionType == FUN_TYPE.FUN_PAINTING)
                    {
                        MethodInfo method = typeof(PaintingFunctions).GetMethod(name, BindingFlags.Static | BindingFlags.Public);
                        if (!functionList.ContainsKey(name))
                        {
                            functionList.Add(name, method);
                            functionExeDic.Add(name, Util.GetMethodInvoker(method));
                        }
                                              
                    }
                    else
                    {
                        MethodInfo method = typeof(Functions).GetMethod(name, BindingFlags.Static | BindingFlags.Public);
                        if (!functionList.ContainsKey(name))
                        {
                            functionList.Add(name, method);
                            // Only a method that was found gets an invoker, so code reading
                            // FunctionExeDic must allow for a missing key.
                            if (method != null)
                                functionExeDic.Add(name, Util.GetMethodInvoker(method));
                        }
                    }

                    // An empty SpecifiedCheckFun means no check, and a name shared by several
                    // definitions is reflected once. GetMethod returns null when ParamCheck has no
                    // such public static method, and that null is stored.
                    string check_fun_name = CommonDefinition.FunctionsDefintion[i].SpecifiedCheckFun;
                    if (!param_check_fun.ContainsKey(check_fun_name) && check_fun_name != "")
                    {
                        MethodInfo check_method = typeof(ParamCheck).GetMethod(check_fun_name, BindingFlags.Static | BindingFlags.Public);
                        param_check_fun.Add(check_fun_name, check_method);
                    }
                }
                catch
                {
                    continue;
                }
            }
            #endregion
            
           
        }
        public static Dictionary<string, TokenType> TokenList
        {
            get { return tokenList; }
        }
        public static Dictionary<string, MethodInfo> FunctionList
        {
            get { return functionList; }
        }

        public static Dictionary<string, FUNC_DEF> FunctionsDefList
        {
            get { return functions_def; }
        }

        public static List<string> KeyWordList
        {
            get { return keywordList; }
        }

        public static Dictionary<string, IComplieUnit> Global_SymTable
        {
            get { return global_symTable; }
        }
        public static Dictionary<string, MethodInfo> ParamCheckFunctions
        {
            get { return param_check_fun; }
        }
        public static Dictionary<string, FastInvokeHandler> FunctionExeDic
        {
            get { return functionExeDic; }
        }
        public static int level = 0;
    }
}
