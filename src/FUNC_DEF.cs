
/*
 * Describes one function definition as plain data: an array of function names, a parameter count,
 * a Common.FUN_TYPE and a check-function name. All four are set through the constructor and can be
 * changed freely through the properties.
 */
namespace BRITEZA.IndexCenterCore
{
    public class FUNC_DEF
    {
        private string[] funcnames;
        private int funcparasnum;
        private Common.FUN_TYPE fun_type;
        private string specified_checkfun;
        /// <summary>
        /// Keeps the array s as passed rather than a copy, so later changes to that array show
        /// through FunctionNames. No value is checked, so null names or a negative count are stored
        /// unchanged.
        /// </summary>
        public FUNC_DEF(string[] s, int num, Common.FUN_TYPE type, string checkfun)
        {
            funcnames = s;
            funcparasnum = num;
            fun_type = type;
            specified_checkfun = checkfun;
        }


        public string[] FunctionNames
        {
            get
            {
                return funcnames;

            }
            set
            {
                funcnames = value;
            }
        }
        public int ParasNum
        {
            get
            {
                return funcparasnum;

            }
            set
            {
                funcparasnum = value;
            }
        }
        public Common.FUN_TYPE FunctionType
        {
            get
            {
                return fun_type;

            }
            set
            {
                fun_type = value;
            }
        }
        public string SpecifiedCheckFun
        {
            get
            {
                return specified_checkfun;

            }
            set
            {
                specified_checkfun = value;
            }
        }
    }
}
