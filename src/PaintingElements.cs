/*
 * Defines the drawing elements that formula evaluation returns beside its numeric lines. Each
 * drawing function's result derives from PaintingElement, which fixes the ElementType once through
 * its protected constructor and carries a PositionType, a Tag and the list of computed points.
 * Each subclass adds only the style and data fields its function needs. The result's element list
 * also holds output lines, reported as Line, in the order the formula states them.
 */
using System.Collections.Generic;
using System.Drawing;

namespace BRITEZA.IndexCenterCore.Common
{
    /// <summary>
    /// 画图元素。Tag carries an element's extra flag, for example the KLINE type.
    /// </summary>
    public interface IPaintingElement
    {
        /// <summary>
        /// Read-only; in PaintingElement it is set once by the constructor and cannot change
        /// afterwards.
        /// </summary>
        PaintingElementType ElementType
        {
            get;
        }
        PositionType PositionType
        {
            get; set;
        }
        /// <summary>
        /// The tests show KLINE(O,H,L,C,1) ending with Tag 1.
        /// </summary>
        int Tag
        {
            get; set;
        }
    }

    public enum PaintingElementType
    {
        /// <summary>
        /// The tests show output lines in the element list as Line. DRAWLINE is the type of
        /// LineElement, and each other name matches its own element class.
        /// </summary>
        Line, KLINE, BMP, GBK, ICON, DRAWLINE, NUMBER, SL, TEXT, FILLRGN, PARTLINE, POLYLINE, STICKLINE, VERTLINE
    }

    /// <summary>
    /// 坐标方式：不画、全部K线、按K线、主图或副图上的指定位置。
    /// </summary>
    public enum PositionType
    {
        /// <summary>
        /// In the tests, DRAWTEXTEX gives DayLineMainFrame; DRAWBKBMP, DRAWGBK and KLINE give
        /// SinglePoint; the other drawing functions give DayLine.
        /// </summary>
        Null, SinglePoint, DayLine, DayLineMainFrame, DayLineChildFrame
    }

    /// <summary>
    /// 线型。The English style words of CommonDefinition.LineStyles are read by name.
    /// </summary>
    public enum LineStyle
    {
        /// <summary>
        /// The tests map the style word 长虚线 to DASH and POINTDOT to POINTDOT.
        /// </summary>
        NONE, SOLIDLINE, CIRCLE, COLORSTICK, DASH, SHORTDASH, DOT, LINE, CROSSDOT, THICK_SOLID_LINE, VOLSTICK,
        CIRCLEDOT, LINEDASH, LINEDASHDOT, LINEDOT, LINESTICK, POINTDOT, STICK
    }

    /// <summary>
    /// 坐标点：X 为K线序号（DRAWTEXTEX 为横坐标），Y 为价格。
    /// </summary>
    public class PositionElement
    {
        /// <summary>
        /// For KLINE elements the tests show one point per bar, with X the bar index and Y always
        /// 0.
        /// </summary>
        public float X;
        public float Y;
        public PositionElement(float x, float y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Base of the drawing functions' elements. PositionList holds the points that the drawing
    /// function computed; DRAWBKBMP and DRAWGBK leave it null.
    /// </summary>
    public abstract class PaintingElement : IPaintingElement
    {
        private PaintingElementType elementType;
        /// <summary>
        /// This is a public field that may be null, so readers check it before use, as the example
        /// program does.
        /// </summary>
        public List<PositionElement> PositionList;

        /// <summary>
        /// Protected, so only subclasses choose a type, and each passes one fixed value.
        /// </summary>
        protected PaintingElement(PaintingElementType type)
        {
            elementType = type;
        }
        public PaintingElementType ElementType
        {
            get { return elementType; }
        }
        public PositionType PositionType { get; set; }
        public int Tag { get; set; }
    }

    public class BMPElement : PaintingElement
    {
        /// <summary>
        /// The file name given to DRAWBKBMP, for example 'bg.bmp' in the tests.
        /// </summary>
        public string BmpName;
        public BMPElement() : base(PaintingElementType.BMP) { }
    }

    public class GBKElement : PaintingElement
    {
        public Color FromColor;
        public Color ToColor;
        public GBKElement() : base(PaintingElementType.GBK) { }
    }

    public class IconElement : PaintingElement
    {
        public int Align;
        public int Offset;
        public string CustomIconName;
        public int IconTag;
        public IconElement() : base(PaintingElementType.ICON) { }
    }

    public class LineElement : PaintingElement
    {
        public int LineWidth;
        public Color LineColor;
        public LineStyle Style;
        public int ExtendTag;
        public LineElement() : base(PaintingElementType.DRAWLINE) { }
    }

    public class NumberElement : PaintingElement
    {
        public Color NumColor;
        public int Offset;
        public int Align;
        public int Precision;
        /// <summary>
        /// The values DRAWNUMBER prints, formatted with Precision digits.
        /// </summary>
        public List<float> Numbers;
        public NumberElement() : base(PaintingElementType.NUMBER) { }
    }

    public class SLElement : PaintingElement
    {
        public Color LineColor;
        public int LineWidth;
        public LineStyle Style;
        public int ExtendTag;
        /// <summary>
        /// Each is a per-point list kept beside PositionList.
        /// </summary>
        public List<float> Lengths;
        public List<float> Slopes;
        public SLElement() : base(PaintingElementType.SL) { }
    }

    public class TEXTElement : PaintingElement
    {
        public Color TextColor;
        public int Align;
        public int Offset;
        public string Text;
        public TEXTElement() : base(PaintingElementType.TEXT) { }
    }

    public class FILLRGNElement : PaintingElement
    {
        public Color RGNColor;
        /// <summary>
        /// The two bounding series of the filled region. The points of FILLRGN(C&gt;14,H,L) carry
        /// only the first bound (the highs) as Y.
        /// </summary>
        public List<float> Line1;
        public List<float> Line2;
        public FILLRGNElement() : base(PaintingElementType.FILLRGN) { }
    }

    public class KLINEElement : PaintingElement
    {
        public Color KLineColor;
        /// <summary>
        /// Each list has one entry per bar of the evaluated range; the tests get five closes for a
        /// five-bar range.
        /// </summary>
        public List<float> Opens;
        public List<float> Highs;
        public List<float> Lows;
        public List<float> Closes;
        public KLINEElement() : base(PaintingElementType.KLINE) { }
    }

    /// <summary>
    /// The tests show each qualifying bar adding a segment from the bar before it:
    /// PARTLINE(C&gt;14,C) gives 6:12 7:15, 7:15 8:16 and 8:16 9:15.
    /// </summary>
    public class PARTLINEElement : PaintingElement
    {
        public int LineWidth;
        public Color PartLineColor;
        public LineStyle Style;
        public PARTLINEElement() : base(PaintingElementType.PARTLINE) { }
    }

    public class POLYLINEElement : PaintingElement
    {
        public int LineWidth;
        public Color PolyLineColor;
        public LineStyle Style;
        public POLYLINEElement() : base(PaintingElementType.POLYLINE) { }
    }

    public class STICKLINEElement : PaintingElement
    {
        public int LineWidth;
        public Color StickLineColor;
        public LineStyle Style;
        /// <summary>
        /// The points carry the first price argument as Y. STICKLINE(C&gt;14,O,C,3,0) gives 7:12
        /// 8:15.5 9:16, which are the opens of those bars.
        /// </summary>
        public List<float> Price2;
        public int Type;
        public int StickWidth;
        public STICKLINEElement() : base(PaintingElementType.STICKLINE) { }
    }

    public class VERTLINEElement : PaintingElement
    {
        /// <summary>
        /// The points of VERTLINE have Y 0; VERTLINE(C&gt;15) gives 8:0.
        /// </summary>
        public int LineWidth;
        public Color VertLineColor;
        public LineStyle Style;
        public VERTLINEElement() : base(PaintingElementType.VERTLINE) { }
    }
}
