using System;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IDataProvision;
using BRITEZA.IndexCenterCore;
namespace BRITEZA.IndexCenterCore
{
    #region Index core

    #region IndexAccess


    #endregion
    #endregion
}
