using System.Drawing;

namespace BRITEZA.IndexCenterCore.Common
{
    /// <summary>
    /// 符号表中的一个符号：单值、序列、字符串或数组。Length is the number of values in
    /// CurrentValues or CurrentStrValues.
    /// </summary>
    public class Variables
    {
        public string Name;
        public VarType VarType;
        public Value_Type ValueType;
        public float CurrentValue;
        public float[] CurrentValues;
        public string CurrentStrValue;
        public string[] CurrentStrValues;
        public int Length;

        /// <summary>
        /// Takes every value of v, type and length included, sharing v's arrays.
        /// </summary>
        public void RefValue(Variables v)
        {
            ValueType = v.ValueType;
            Length = v.Length;
            CurrentValue = v.CurrentValue;
            CurrentValues = v.CurrentValues;
            CurrentStrValue = v.CurrentStrValue;
            CurrentStrValues = v.CurrentStrValues;
        }

        /// <summary>
        /// Like RefValue, but the arrays are copied, so writing into them leaves v unchanged.
        /// </summary>
        public void CopyValue(Variables v)
        {
            RefValue(v);
            if (CurrentValues != null)
                CurrentValues = (float[])CurrentValues.Clone();
            if (CurrentStrValues != null)
                CurrentStrValues = (string[])CurrentStrValues.Clone();
        }

        /// <summary>
        /// Drops the arrays without wiping them, since others may still hold them.
        /// </summary>
        public void Clear()
        {
            CurrentValues = null;
            CurrentStrValues = null;
        }
    }

    /// <summary>
    /// 公式参数。Order is -1 until the parameter is registered; the range admits every value
    /// unless the formula gives one.
    /// </summary>
    public class Parameters : Variables
    {
        public float DefaultValue;
        public float MinValue = float.MinValue;
        public float MaxValue = float.MaxValue;
        public float Step;
        public int Order = -1;

        public Parameters()
        {
            VarType = VarType.PARA;
            ValueType = Value_Type.NUMERICVALUE;
        }
    }

    /// <summary>
    /// 输出线：计算值和描绘属性。BeginPosition and EndPosition bracket its drawing options in the
    /// source text.
    /// </summary>
    public class OutputLines : Variables, IPaintingElement
    {
        public Color LineColor;
        public LineStyle LineStyle;
        public bool NoAxis;
        public int Offset;
        public int Precision;
        public int Width;
        public Point BeginPosition;
        public Point EndPosition;

        public PaintingElementType ElementType
        {
            get { return PaintingElementType.Line; }
        }
        public PositionType PositionType { get; set; }
        public int Tag { get; set; }
    }
}
