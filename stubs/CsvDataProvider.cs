// Stand-in for the market-data host: an IDataProvider over a folder of CSV files, for the tests
// and the example (the library itself does not compile it). Quotes: one file per stock and period,
// <MARKET><CODE>_<PERIOD>.csv (for example SZ000001_DAY.csv, SZ000001_WEEK.csv), rows
// date,open,high,low,close,vol,amount in ascending date order. Finance: <MARKET><CODE>_FINANCE.csv,
// rows id,report_type,date,value. Dates are yyyyMMdd or yyyyMMddHHmm; lines that don't start with a
// digit (a header) are skipped. The price adjustment and the real-time flag are not modelled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using BRITEZA.IDataProvision;
using BRITEZA.IndexCenterCore.Common;

namespace BRITEZA.IndexCenterCore.Stubs
{
    public class CsvDataProvider : IDataProvider
    {
        private static readonly string[] Fields = { "open", "high", "low", "close", "vol", "amount" };
        private readonly string folder;

        public CsvDataProvider(string folder)
        {
            this.folder = folder;
        }

        public float[] GetQuoteData(StockInfo s, string field, StockBonusType bonusType, DATA_TYPE type, long beginDate, long endDate, bool useRealData)
        {
            int column = Array.IndexOf(Fields, field) + 1;
            List<float> values = new List<float>();
            foreach (string[] row in ReadQuotes(s, type, beginDate, endDate))
                values.Add(float.Parse(row[column], CultureInfo.InvariantCulture));
            return values.ToArray();
        }

        public long[] GetDateArray(StockInfo s, DATA_TYPE type, long beginDate, long endDate, bool useRealData)
        {
            List<long> dates = new List<long>();
            foreach (string[] row in ReadQuotes(s, type, beginDate, endDate))
                dates.Add(ToDate(row[0]));
            return dates.ToArray();
        }

        public TransferDataItem GetLatestQuoteFinanceData(StockInfo s, int dataId)
        {
            return FindFinance(s, dataId, null, 0);
        }

        /// <summary>
        /// The offset-th latest row of the id and report type; offset 0 is the latest.
        /// </summary>
        public TransferDataItem GetQuoteFinanceData(StockInfo s, int dataId, REPORT_TYPE type, int offset)
        {
            return FindFinance(s, dataId, (int)type, offset);
        }

        private TransferDataItem FindFinance(StockInfo s, int dataId, int? reportType, int offset)
        {
            List<TransferDataItem> items = new List<TransferDataItem>();
            foreach (string[] row in ReadRows(s, "FINANCE"))
            {
                if (int.Parse(row[0]) != dataId || (reportType != null && int.Parse(row[1]) != reportType))
                    continue;
                TransferDataItem item = new TransferDataItem();
                item.date = ToDate(row[2]);
                item.value = float.Parse(row[3], CultureInfo.InvariantCulture);
                items.Add(item);
            }
            items.Sort(delegate(TransferDataItem a, TransferDataItem b) { return b.date.CompareTo(a.date); });
            return offset >= 0 && offset < items.Count ? items[offset] : null;
        }

        private IEnumerable<string[]> ReadQuotes(StockInfo s, DATA_TYPE type, long beginDate, long endDate)
        {
            string period = type == DATA_TYPE.DAY ? "DAY" : type == DATA_TYPE.MIN ? "MIN1" : type.ToString();
            foreach (string[] row in ReadRows(s, period))
            {
                long date = ToDate(row[0]);
                if ((beginDate == 0 || date >= beginDate) && (endDate == 0 || date <= endDate))
                    yield return row;
            }
        }

        private IEnumerable<string[]> ReadRows(StockInfo s, string suffix)
        {
            string path = Path.Combine(folder, s.MarketType + s.StockCode + "_" + suffix + ".csv");
            if (!File.Exists(path))
                yield break;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Length > 0 && char.IsDigit(line[0]))
                    yield return line.Split(',');
            }
        }

        private static long ToDate(string text)
        {
            long date = long.Parse(text.Trim());
            return date < 100000000L ? date * 10000 : date;
        }
    }
}
