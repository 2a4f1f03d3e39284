/*
 * Loads daily bars from CSV files under a folder, compiles each formula file given, and registers
 * each under its file name without extension. It then evaluates the last registered indicator for
 * one stock and prints a tab-separated table: a date column, then one column per output line.
 * After the table it prints one row per painting element. The provider is set as
 * Signal.StaticDataSource before any formula is parsed, and the same provider supplies the date
 * column, so dates and values line up bar by bar. A compile or registration error stops the run
 * with exit code 1. Too few arguments gives 2.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IndexCenterCore.Stubs;

namespace BRITEZA.IndexCenterCore.Example
{
    /// <summary>
    /// 示例：编译公式文件，按文件名注册，再在 CSV 行情上计算最后一个指标并打印结果。
    /// Usage: example &lt;data folder&gt; &lt;stock, e.g. SZ000001&gt; &lt;formula file&gt;...
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            // The minimum is a data folder, a stock and one formula file; with fewer, the program
            // exits with 2 before anything is read.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: example <data folder> <stock, e.g. SZ000001> <formula file>...");
                return 2;
            }
            CsvDataProvider provider = new CsvDataProvider(args[0]);
            Signal.StaticDataSource = provider;
            StockInfo stock = new StockInfo();
            // The first two characters name the market and are matched case-insensitively against
            // MarketType, so "SZ000001" gives market SZ and code "000001". An unknown prefix makes
            // Enum.Parse throw, and an argument shorter than two characters makes Substring throw.
            stock.MarketType = (MarketType)Enum.Parse(typeof(MarketType), args[1].Substring(0, 2), true);
            stock.StockCode = args[1].Substring(2);

            IAccessCore core = IAccessCoreFactory.GetInstance();
            // After the loop this holds the last file's name, which is the indicator evaluated
            // below.
            string name = null;
            for (int i = 2; i < args.Length; i++)
            {
                name = Path.GetFileNameWithoutExtension(args[i]);
                IParser parser = ParserFactory.CreateParser(SupportedLanguage.FS, new StreamReader(args[i], Encoding.UTF8));
                parser.Parse();
                // The run stops at the first file that fails, so later files are never registered.
                if (parser.Errors.count > 0)
                {
                    Console.Write(args[i] + ":" + Environment.NewLine + parser.Errors);
                    return 1;
                }
                string err;
                // A name that is already registered is refused with a message, so two formula
                // files with the same base name end the run here.
                if (!core.AddIndex(name, parser.ComplieUnit, out err))
                {
                    Console.WriteLine(name + ": " + err);
                    return 1;
                }
            }

            // The range 0, 0 asks for the whole series, as in the tests where ten bars come back.
            // A null result means the name could not be evaluated, for example after it was
            // deleted.
            IndexResultSet result = core.GetIdxResult(stock, name, null, StockBonusType.NONE, DATA_TYPE.DAY, 0, 0, false);
            if (result == null)
            {
                Console.WriteLine(name + ": 计算失败");
                return 1;
            }
            // Uses the same range arguments as the evaluation, so bar i of dates matches bar i of
            // every line's values.
            long[] dates = provider.GetDateArray(stock, DATA_TYPE.DAY, 0, 0, false);
            StringBuilder sb = new StringBuilder("date");
            foreach (OutputLines line in result.Lines)
                sb.Append('\t').Append(line.Name);
            Console.WriteLine(sb);
            for (int bar = 0; bar < dates.Length; bar++)
            {
                // Dates are yyyyMMddHHmm, so dividing by 10000 drops hour and minute: 202401050930
                // becomes 20240105.
                sb = new StringBuilder((dates[bar] / 10000).ToString());
                foreach (OutputLines line in result.Lines)
                    sb.Append('\t').Append(Format(line, bar));
                Console.WriteLine(sb);
            }
            Console.WriteLine();
            Console.WriteLine("element\tposition\tpoints");
            foreach (IPaintingElement element in result.PaintingElements)
            {
                OutputLines line = element as OutputLines;
                PaintingElement pe = element as PaintingElement;
                // Output lines report their Length. Drawing elements report their computed points,
                // and elements whose PositionList is null, such as DRAWBKBMP and DRAWGBK, report
                // 0.
                int points = line != null ? line.Length : (pe != null && pe.PositionList != null ? pe.PositionList.Count : 0);
                Console.WriteLine(element.ElementType + "\t" + element.PositionType + "\t" + points);
            }
            return 0;
        }

        /// <summary>
        /// One bar of a line, with the line's precision; a single value or a string stands on every bar.
        /// </summary>
        static string Format(OutputLines line, int bar)
        {
            // A string line prints the same text on every bar.
            if (line.ValueType == Value_Type.STRING)
                return line.CurrentStrValue;
            // A SINGLE line repeats its one value on every bar. A series that is missing, or
            // shorter than the date array, prints NaN for the bars it lacks.
            float v = line.ValueType == Value_Type.SINGLE ? line.CurrentValue
                : (line.CurrentValues != null && bar < line.CurrentValues.Length ? line.CurrentValues[bar] : float.NaN);
            // Precision becomes the digit count of a fixed-point format, for example 12.5 with
            // precision 3 prints "12.500". The invariant culture keeps the decimal separator a
            // '.'.
            return v.ToString("F" + line.Precision, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
