// Stand-in for the maker's data-provision contract (BRITEZA.IDataProvision), which can't be had
// here. The host application implements IDataProvider and hands it to the library with
// Signal.StaticDataSource; only the members that the library calls are declared.
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IDataProvision
{
    /// <summary>
    /// 财务数据条目：date 为 yyyyMMddHHmm，value 为数值。
    /// </summary>
    public class TransferDataItem
    {
        public long date;
        public float value;
    }

    /// <summary>
    /// 财务报告类型，FINANCE 的第二个参数从 0 开始编号。
    /// </summary>
    public enum REPORT_TYPE
    {
        ANNUAL = 0, INTERIM = 1, FIRST_QUARTER = 2, THIRD_QUARTER = 3
    }

    /// <summary>
    /// Quotes and finance data of a stock. Dates are yyyyMMddHHmm; a begin or end date of 0 means no
    /// bound.
    /// </summary>
    public interface IDataProvider
    {
        float[] GetQuoteData(StockInfo s, string field, StockBonusType bonusType, DATA_TYPE type, long beginDate, long endDate, bool useRealData);
        long[] GetDateArray(StockInfo s, DATA_TYPE type, long beginDate, long endDate, bool useRealData);
        TransferDataItem GetLatestQuoteFinanceData(StockInfo s, int dataId);
        TransferDataItem GetQuoteFinanceData(StockInfo s, int dataId, REPORT_TYPE type, int offset);
    }
}
