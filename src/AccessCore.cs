/*
 * Runs compiled indicator units against a stock and manages the global symbol table that maps
 * indicator names to those units. GetIdxResult locks a mutex and sets each parameter's current
 * value. It then points the static Functions and Signal state at the requested stock, dates and
 * data type, and walks the unit's statement chain with an AstVisitor. Finally it copies the unit's
 * output lines into a new result set, merges them with the painting elements and restores the
 * saved state. AddIndex, DeleteIndex and GetOutputLines add, remove and look up units by name.
 */
using System;
using System.Collections.Generic;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IndexCenterCore;

namespace BRITEZA.IndexCenterCore
{
    sealed class AccessCore : IAccessCore
    {
        private System.Threading.Mutex mutex = new System.Threading.Mutex();
     
        #region IAccess 成员

        /// <summary>
        /// An unknown name yields null. A known name is run through the full overload with drawing
        /// set to true.
        /// </summary>
        public IndexResultSet GetIdxResult(StockInfo s, string name, List<float> paraList, StockBonusType bonusType, DATA_TYPE type, long beginDate, long endDate, bool useRealTimeData)
        {
            if (!Globals.Global_SymTable.ContainsKey(name)) //根据指标名词找不到指标
            {
                return null;
            }
            IComplieUnit unit = Globals.Global_SymTable[name];
            return GetIdxResult(s, unit, paraList, bonusType, type, beginDate, endDate, true,useRealTimeData);
        }

        public IndexResultSet GetIdxResult(StockInfo s, IComplieUnit unit, List<float> paraList, StockBonusType bonusType, DATA_TYPE type,bool drawing,bool useRealTimeData)
        {
            // Passes 0 for both beginDate and endDate.
            return GetIdxResult(s, unit, paraList, bonusType, type, 0, 0, drawing,useRealTimeData);
        }

        public IndexResultSet GetIdxResult(StockInfo s, IComplieUnit unit, List<float> paraList, StockBonusType bonusType, DATA_TYPE type, long beginDate, long endDate, bool drawing,bool useRealTimeData)
        {
            // The method changes static state in Signal and Functions, as well as the shared
            // unit's parameters and output lines, so calls through this instance are serialized.
            // Another AccessCore instance has its own mutex and is not blocked.
            mutex.WaitOne();//临时加锁,以解决多线程不同步的问题

            bool lastUseRealData = Signal.useRealData; 
            Signal.useRealData = useRealTimeData;
            IndexResultSet irs = new IndexResultSet();
            INode nodes = unit.TreeNode;

            //赋值默认/指定参数
            float[] paras = new float[unit.ParasList.Count];
            if (paraList == null)
            {
                List<Parameters> dlist = unit.ParasList;
                for (int i = 0; i < dlist.Count; i++)
                {
                    Parameters p = dlist[i];
                    p.CurrentValue = p.DefaultValue;//给每个参数变量赋初值
                    paras[i] = p.DefaultValue;
                }
            }
            else
            {
                List<Parameters> plist = unit.ParasList;
                for (int j = 0; j < plist.Count; j++)
                {
                    Parameters p = plist[j];
                    // A supplied value is used only if it lies within [MinValue, MaxValue]. With
                    // min 1, max 100 and default 5, a supplied 10 stays 10, while 200 falls back
                    // to 5. Parameters beyond the end of paraList get their defaults, and extra
                    // supplied values are ignored.
                    if (j < paraList.Count)
                    {
                        float tmp = paraList[j];
                        p.CurrentValue = (tmp >= p.MinValue && tmp <= p.MaxValue) ? (paraList[j]) : (p.DefaultValue);//给每个参数变量赋初值,符合范围才给,否则再给默认值
                    }
                    else
                    {
                        p.CurrentValue = p.DefaultValue;//给每个参数变量赋初值,符合范围才给,否则再给默认值
                    }
                    paras[j] = p.CurrentValue;
                }
            }
            //赋值
            StockInfo savedStock = Functions.StockInfo;
            long savedBegin = Functions.BeginDate;
            long savedEnd = Functions.EndDate;
            DATA_TYPE savedType = Functions.DataType;
            Functions.BeginDate = beginDate;
            Functions.EndDate = endDate;
            Functions.StockInfo = s;
            Functions.DataType = type;
            Functions.BonusType = bonusType;

            try //计算指标并设置返回结果集
            {
                IAstVisitor visitor = new AstVisitor(unit, drawing);
                // Statements form a chain through Sibling, which ends at either null or the
                // Statement.Null sentinel.
                for (; nodes != null && nodes != Statement.Null; nodes = nodes.Sibling)
                {
                    nodes.AcceptVisitor(visitor, 0);

                }
                foreach (OutputLines o in unit.OutputList)
                {
                    // Each output line's display settings go onto a fresh OutputLines, with values
                    // taken through RefValue, before the unit's own line is cleared for the next
                    // run.
                    OutputLines t = new OutputLines();
                    t.RefValue(o);//copy数据！
                    t.LineColor = o.LineColor;
                    t.LineStyle = o.LineStyle;
                    t.Name =o.Name;
                    t.NoAxis = o.NoAxis;
                    t.Offset = o.Offset;
                    t.Precision = o.Precision;//小数点啊..
                    t.Width = o.Width;
                    irs.Lines.Add(t);
                    o.Clear();//一次计算完成清除数据
                }
                { /**** 把不是基本线形的顺序写进结果集 ****/
                    bool hasKline = false;
                    {
                        int index = 0;{
                        int elementCount = unit.PaintingElements.Count;            
                        
                            int lineCount = irs.Lines.Count;                                                        
                            // Walks the unit's painting elements in order and replaces each Line
                            // element with the next computed line. For example, [Line, KLINE,
                            // Line] with two lines becomes [Lines[0], KLINE, Lines[1]]. Once the
                            // lines run out, any further Line elements keep the unit's own object.
                            for (int i = 0; i < elementCount; i++)
                            {
                                IPaintingElement ipe = unit.PaintingElements[i];

                                if (ipe.ElementType == PaintingElementType.KLINE)  hasKline = true;

                                if (ipe.ElementType == PaintingElementType.Line && index < lineCount )
                                {
                                    ipe = irs.Lines[index++];
                                }
                                irs.PaintingElements.Add(ipe);
                            }
                       
                        }
                        //画图时无Kline画上去
                        if (drawing && !hasKline )
                        {
                            // When drawing and no element was a KLINE, a candlestick built from
                            // OPEN, HIGH, LOW and CLOSE is appended last, tagged with
                            // int.MaxValue.
                            KLINEElement kle = new KLINEElement();
                            PaintingFunctions.KLINE(Functions.OPEN(), Functions.HIGH(), Functions.LOW(), Functions.CLOSE(), int.MaxValue, kle);
                            kle.Tag = int.MaxValue;
                            irs.PaintingElements.Add(kle);
                        }
                        irs.ParasInfo = paras;
                        //恢复原参数
                        Functions.BeginDate = savedBegin;
                        Functions.EndDate = savedEnd;
                        Functions.StockInfo = savedStock;
                        Functions.DataType = savedType;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception makes the result null; the real-data flag is restored and the
                // mutex released after the catch either way.
                irs = null; //什么都没有返回

            }
            Signal.useRealData = lastUseRealData;//用完恢复成原状态

            mutex.ReleaseMutex();
            return irs;
        }

        /// <summary>
        /// An unknown name is ignored.
        /// </summary>
        public void DeleteIndex(string name)
        {
            if (Globals.Global_SymTable.ContainsKey(name)) //删除指标
            {
                Globals.Global_SymTable.Remove(name);
            }
        }

        public List<OutputLines> GetOutputLines(string name)
        {
            if (Globals.Global_SymTable.ContainsKey(name))
            {
                // Returns the unit's own list, the same one GetIdxResult clears after copying.
                return Globals.Global_SymTable[name].OutputList;
            }
            else
            {
                return null;
            }
        }

        #endregion

        #region IAccessCore 成员

        public bool AddIndex(string idxname, IComplieUnit unit, out string err)
        {
            // A duplicate name is rejected with an error message, and the existing unit is left in
            // place.
            if (Globals.Global_SymTable.ContainsKey(idxname))
            {
                err = "同名指标已经存在!";
                return false;
            }
            else
            {
                Globals.Global_SymTable.Add(idxname, unit);
                err = "";
                return true;
            }
        }

        #endregion
    }
}
