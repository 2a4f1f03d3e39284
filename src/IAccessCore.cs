/*
 * Declares the contract for computing index results. A result set for a stock is requested either
 * by registered index name or by a compiled unit, with parameter values, bonus type, data type
 * and, in two overloads, a date range. AddIndex registers a unit and reports failure text through
 * err. ConstValue pairs a string with a float.
 */
using System.Collections.Generic;
using BRITEZA.IndexCenterCore.Common;
namespace BRITEZA.IndexCenterCore
{
    public struct ConstValue
    {
        public string val;
        public float num;
    }

    public interface IAccessCore
    {
        IndexResultSet GetIdxResult(StockInfo s, string name, List<float> ParaList, StockBonusType bonusType, DATA_TYPE type, long beginDate, long endDate, bool useRealTimeData);            
        IndexResultSet GetIdxResult(StockInfo s, IComplieUnit unit, List<float> paraList, StockBonusType bonusType, DATA_TYPE type, long beginDate, long endDate, bool drawing, bool useRealTimeData);
        IndexResultSet GetIdxResult(StockInfo s, IComplieUnit unit, List<float> paraList, StockBonusType bonusType, DATA_TYPE type, bool drawing, bool useRealTimeData);    
        void DeleteIndex(string name);
        List<OutputLines> GetOutputLines(string name);
        bool AddIndex(string idxname, IComplieUnit unit, out string err);
        
        
    }
}
