/*
 * Bundles what one compilation produces: the syntax tree root, a symbol table keyed by name,
 * output lines, declared parameters and painting elements. Every member can be set as well as
 * read.
 */
using System.Collections.Generic;
using BRITEZA.IndexCenterCore.Common;
namespace BRITEZA.IndexCenterCore
{
    public interface IComplieUnit
    {
        INode TreeNode
        {
            get; set;
        }
        Dictionary<string,Variables> SymTable
        {
            get; set;
        }
        List<OutputLines> OutputList
        {
            get; set;
        }
        List<Parameters> ParasList
        {
            get; set;
        }
        List<IPaintingElement> PaintingElements
        {
            get; set;
        }

    }
}
