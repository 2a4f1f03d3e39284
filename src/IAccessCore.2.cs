using BRITEZA.IndexCenterCore.Common;
namespace BRITEZA.IndexCenterCore
{
}
