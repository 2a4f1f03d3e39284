/*
 * Carries the result of a check as a value type and an error flag, which default to UNKNOWN and no
 * error.
 */
using Common = BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore{
    //校验结果类
    internal sealed class CheckInfo{
        public Common.Value_Type type;
        public bool hasError;
        public CheckInfo(){
            hasError=false;
            type=Common.Value_Type.UNKNOWN;
        }
        /// <summary>
        /// Chains to the default constructor, so hasError starts false unless the two-argument
        /// overload sets it.
        /// </summary>
        public CheckInfo(Common.Value_Type vt):this(){
            type=vt;
        }
        public CheckInfo(Common.Value_Type vt,bool err):this(){
            type=vt;
            hasError=err;
        }
    }
}
