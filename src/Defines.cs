/*
 * Gathers the shared pieces of an expression-language front end and its chart evaluation: a Token
 * type that carries position, text and literal value and links to the next token; chart painting
 * defaults; a character trie that maps keywords to integers; process-wide static view and
 * data-source state; a static registry that aligns externally supplied dated series onto requested
 * date arrays; Student t probability routines; and a factory that builds a lexer and parser for
 * the one supported language. Signal and OtherIndexDataSource keep their state in static fields,
 * so every caller in the process sees the same values.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using BRITEZA.IndexCenterCore.Common;
using BRITEZA.IDataProvision;

namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// One lexical unit with a position, used both as a value and as a node in a singly linked
    /// chain through next.
    /// </summary>
    public class Token
    {
        public TokenType    kind;
        public int          col;
        public int          line;
        /// <summary>
        /// Holds the parsed value for number tokens; ToString prints this field rather than val for
        /// NUM.
        /// </summary>
        public object       literalValue;
        public string       val;
        /// <summary>
        /// Following token in the chain; the constructors leave it null.
        /// </summary>
        public Token        next;


        /// <summary>
        /// Either the position right after the last char of the
        /// the value or the next char after that.
        /// </summary>
        public Point EndLocation
        {
            get
            {
                // For val "ABC" at col 4 this gives X = 7; with no text it still advances one
                // column, so X = 5.
                return new Point(val == null ? 
                    col + 1 :
                    col + val.Length,
                    line);
            }
        }

        /// <summary>
        /// x = col, y = line
        /// </summary>
        public Point Location
        {
            get
            {
                return new Point(col, line);
            }
        }

        /// <summary>
        /// The shorter constructors each pass default arguments down to the five-argument one, so
        /// position defaults to 0,0 and val and literalValue to null.
        /// </summary>
        public Token(TokenType kind) : this(kind, 0, 0)
        {
        }

        public Token(TokenType kind, int col, int line) : this(kind, col, line, null)
        {
        }

        public Token(TokenType kind, int col, int line, string val) : this(kind, col, line, val, null)
        {
        }

        public Token(TokenType kind, int col, int line, string val, object literalValue)
        {
            this.kind          = kind;
            this.col           = col;
            this.line          = line;
            this.val           = val;
            this.literalValue  = literalValue;
        }

        /// <summary>
        /// Identifiers and function names print their text, numbers print their literal value, and
        /// the listed operators print their symbol. Any other kind falls through to the enum member
        /// name.
        /// </summary>
        public override string ToString()
        {
            switch (kind)
            {
                case TokenType.ID:
                    return String.Format("{0}", val);
                case TokenType.NUM:
                    return String.Format("{0}", literalValue);
                case TokenType.FUNNAME:
                    return String.Format("{0}", val);
                default:
                    // The operator symbols are hard-coded here, so "<>" and not "!=" is what NEQ
                    // prints.
                    switch (kind)
                    {
                        case TokenType.LT:
                            return String.Format("<");
                        case TokenType.GT:
                            return String.Format(">");
                        case TokenType.GTEQ:
                            return String.Format(">=");
                        case TokenType.LTEQ:
                            return String.Format("<=");
                        case TokenType.EQ:
                            return String.Format("==");
                        case TokenType.NEQ:
                            return String.Format("<>");
                        case TokenType.OR:
                            return String.Format("|");
                        case TokenType.AND:
                            return String.Format("&");
                        default:
                            return String.Format("{0}", kind);
                    }
            }
        }
    }

    /// <summary>
    /// Holds a drawing style; a fresh instance has alignment 1, a solid line of width 1, no colour,
    /// axis shown, two-digit precision and no offset, shift or filter.
    /// </summary>
    public class PaintingOptions
    {
        public int Align;//显示align
        public LineStyle Style;//线形
        public int LineWidth;//线宽
        public Color PaintingColor;//画笔颜色
        public bool NoAxis;//不显示坐标
        public int Precision;//精度
        public int PxOffset;//横坐标像素偏移里
        public int Shift;//线段一侧为正
        public bool TFILTER;//配合Draw函数DRAWNUMBER使用

        public PaintingOptions()
        {
            Align = 1;
            Style = LineStyle.SOLIDLINE;
            LineWidth = 1;
            // Color.Empty marks a colour that has not been chosen.
            PaintingColor = Color.Empty;
            NoAxis = false;
            Precision = 2;
            PxOffset = 0;
            Shift = 0;
            TFILTER = false;
        }
    }

    /// <summary>
    /// 这是一个代替Dictionary<string, int>的类
    /// lexer的性能杀手就是大量的Dictionary查询keyword
    /// 这个类解决这个问题
    /// </summary>
    public class LookupTable
    {
        /// <summary>
        /// A trie node with 256 child slots, one per character code modulo 256. A node can park a
        /// whole word even when it is not that word's last character.
        /// </summary>
        class Node 
	    {
		    public string word;
		    public int val;
		    public Node [] leaf;

		    public Node(int val, string word)
		    {
			    leaf = new Node[256];
			    this.word = word;
			    this.val = val;
		    }
	    }

	    /// <summary>
	    /// The root holds no word and is never returned; lookups start at its children.
	    /// </summary>
	    private Node root = new Node(-1, null);
	    private bool casesensitive;
	    /// <summary>
	    /// Counts assignments through the indexer setter, including the ones it makes to itself;
	    /// Count returns this value.
	    /// </summary>
	    private int length;

        public int Count
        {
            get
            {
                return length;
            }
        }

	    /// <summary>
	    /// Maps a keyword to its stored integer and gives -1 when it is absent. A word is kept at
	    /// the shallowest free node on its path and moves deeper when a later keyword shares that
	    /// prefix.
	    /// </summary>
	    public int this[string keyword]
	    {
		    get
		    {
			    Node node = root;
			    // Both getter and setter upper-case with the invariant culture, so a
			    // case-insensitive table treats "if" and "IF" as the same key.
			    if( !casesensitive )
			    {		
                    keyword = keyword.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			    }

			    // The walk stops at the first node that holds exactly this keyword. For example,
			    // after "AB"=1 and "AC"=2 are set, "AB" is found at depth two.
			    for (int index = 0; index < keyword.Length; ++index)
			    {
				    int charAt = keyword[index] % 256;
				    node = node.leaf[charAt];
				    if (node == null)
					    return -1;
				    // The whole word is compared, not the prefix, so two keywords whose characters
				    // collide modulo 256 still do not match each other.
				    if (keyword == node.word)
					    return node.val;
			    }

			    // The path ran out without an exact match, for example when looking up "A" while
			    // only "AB" is stored.
			    return -1;
		    }
		    set
		    {
			    Node node, pnode;
			    node = pnode = root;
			    if( !casesensitive )
			    {
                    keyword = keyword.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			    }

			    // This runs on every assignment, including an overwrite of an existing key and
			    // each re-insertion below.
			    ++length;

			    for (int index = 0; index < keyword.Length; ++index)
			    {
				    int charAt = keyword[index] % 256;
				    pnode = node;
				    node = node.leaf[charAt];
				    // The first empty slot on the path ends the insert; the keyword is parked here
				    // even when characters remain.
				    if (node == null)
				    {
					    pnode.leaf[charAt] = new Node(value, keyword);
					    return;
				    }

				    // A word already parked on the path is lifted out and inserted again further
				    // down, so the new keyword can pass through. Inserting "AC" after "AB" clears
				    // the 'A' node and re-files "AB" under 'A','B'.
				    if (node.word != null && node.word.Length != index)
				    {
					    string word = node.word;
					    int oldval = node.val;
					    node.val = -1;
					    node.word = null;
					    // This is a recursive call to the setter. It starts again at the root,
					    // walks through the now-empty node and places the old word at a deeper
					    // slot.
					    this[word] = oldval;
				    }

				    // When this node is the keyword's last character, the keyword takes the node,
				    // replacing whatever word the re-insertion left here.
				    if (index == keyword.Length - 1)
				    {
					    node.word = keyword;
					    node.val = value;
					    return;
				    }
			    }
		    }
	    } 

	    public LookupTable(bool casesensitive)
	    {
		    this.casesensitive = casesensitive;
	    }
    }

    /// <summary>
    /// Static global state shared by the whole process: view price range, cursor position and
    /// data-source selection.
    /// </summary>
    public class Signal
    {

        /// <summary>
        /// 是否强制检查包含非交易时间的请求
        /// </summary>
        public static bool CheckInvokeString = true;

        /// <summary>
        /// 当前视图内最高价格
        /// </summary>
        public static float CurrentVisionHigh = 0;

        /// <summary>
        /// 当前视图内最低价格
        /// </summary>
        public static float CurrentVisionLow = 0;

        /// <summary>
        /// 当前光标X位置
        /// </summary>
        public static float CurrentCursorPosX = 1;

        /// <summary>
        /// 当前光标Y位置
        /// </summary>
        public static float CurrentCursorPosY = 0;

        /// <summary>
        /// This field only records the last provider assigned through StaticDataSource.
        /// </summary>
        private static IDataProvision.IDataProvider staticDataSource;
        /// <summary>
        /// This property is write-only. Setting it also points Globals.dataProvider at the same
        /// provider, so both always change together.
        /// </summary>
        public static IDataProvision.IDataProvider StaticDataSource
        {
            set
            {
                staticDataSource = value;
                Globals.dataProvider = staticDataSource;
            }
        }

        public static bool useRealData = false;

    }


    /// <summary>
    /// 传入自定义指数设置的默认值，类型
    /// 用于特殊情况处理
    /// </summary>
    public class CustomIndexValueInfo
    {
        /// <summary>
        /// The meaning of defval depends on type: GetIndexData uses it only when type is FIRST.
        /// </summary>
        public float defval;
        public CustomIndexValueType type;

        public CustomIndexValueInfo()
        { 
        }

        public CustomIndexValueInfo(float f, CustomIndexValueType t)
        {
            defval = f;
            type = t;
        }
    }

    /// <summary>
    /// A static registry of extra dated series keyed by name, with optional per-name fill rules. It
    /// projects those series onto the dates a caller asks for.
    /// </summary>
    public class OtherIndexDataSource
    {
        private static Dictionary<string, TransferDataItem[]> otherDataSource;
        private static Dictionary<string, CustomIndexValueInfo> customIndexDic;
        static OtherIndexDataSource()
        {
            otherDataSource = new Dictionary<string, TransferDataItem[]>();
            customIndexDic = new Dictionary<string, CustomIndexValueInfo>();            
        }

        /// <summary>
        /// Returns false and keeps the existing series when the name is already registered; it
        /// never replaces one.
        /// </summary>
        public static bool AddIndexData(string s, TransferDataItem[] items)
        {
            if (otherDataSource.ContainsKey(s))
            {
                return false;
            }
            otherDataSource.Add(s, items);
            return true;
        }

        /// <summary>
        /// Like AddIndexData, the first fill rule registered for a name wins.
        /// </summary>
        public static bool AddAdditionalInfo(string s, CustomIndexValueInfo info)
        {
            if (customIndexDic.ContainsKey(s))
            {
                return false;
            }
            customIndexDic.Add(s, info);
            return true;
        }

        /// <summary>
        /// Walks items and datearray together, so both must be sorted by ascending date. Each
        /// requested date gets the matching item's value or a fill value. With items dated {2,4}
        /// valued {10,20}, dates {1,2,3,5} and no fill rule, the result is {0,10,0,0}.
        /// </summary>
        public static float[] GetIndexData(string s, long[] datearray)
        {
            TransferDataItem[] items = otherDataSource[s];
            if (items == null || datearray == null)
            {
                return null;
            }
            int resLen = datearray.Length;

            if (resLen == 0)
            {
                return null;
            }

            float[] res = new float[resLen];

            int itemCount = items.Length;
            int p = 0;

            // With no fill rule, missing dates become 0. With a rule, they become NaN, or defval
            // when the type is FIRST.
            float def = 0;
            bool hasInfo = false;
            CustomIndexValueInfo info = null;
            if (customIndexDic.ContainsKey(s))
            {
                def = float.NaN;
                hasInfo = true;
                info = customIndexDic[s];
                if (info.type == CustomIndexValueType.FIRST)
                {
                    def = info.defval;
                }
            }
            // i advances only when a result slot is written. p advances only past items dated
            // before the current date, so repeated requested dates can reuse the same item.
            for (int i = 0; i < resLen; )
            {
                // Once the items are used up, every remaining date receives the current fill
                // value.
                if (p >= itemCount)
                {
                    res[i++] = def;
                }
                else
                {
                    long peek = items[p].date;
                    // This item is older than the requested date and can never match a later one,
                    // because the requested dates are in ascending order.
                    if (peek < datearray[i])
                    {
                        p++;
                        continue;
                    }
                    if (peek == datearray[i])
                    {
                        res[i] = items[p].value;
                        // Under NO_FILLING, the matched value becomes the fill value for later
                        // gaps.
                        if (hasInfo && info != null && info.type == CustomIndexValueType.NO_FILLING)
                        {
                            def = items[p].value;
                        }                        
                        i++;
                    }
                    else
                    {
                        // Under NO_FILLING, a gap takes the value of the next, later-dated item
                        // before it is written.
                        if (hasInfo && info != null && info.type == CustomIndexValueType.NO_FILLING)
                        {
                            def = items[p].value;
                        }
                        res[i] = def;
                        i++;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Only the data registry is checked; a name that has only a fill rule reports false.
        /// </summary>
        public static bool ContainKey(string s)
        {
            return otherDataSource.ContainsKey(s);
        }

        /// <summary>
        /// Removing an unknown name does nothing. The name's fill rule in customIndexDic stays in
        /// place.
        /// </summary>
        public static void DeleteIndex(string s)
        {
            if (otherDataSource.ContainsKey(s))
            {
                otherDataSource.Remove(s);
            }
        }

        public static void DeleteAdditionalIndexInfo(string s)
        {
            if (customIndexDic.ContainsKey(s))
            {
                customIndexDic.Remove(s);
            }
        }
 
    }

    /// <summary>
    ///31      ''''''''''''''Student's  t  Distribution
    ///32 
    ///33      sub    TDist(x,v,n)
    ///34      'x    The upper limit for the integral, i.e., the computed probability is Pr[0<=X<=x]
    ///35      'v    Number of degrees of freedom
    ///36      'n    Returns the integral from 0 to x of the t-density
    ///36 
    ///37      dim    pi,v1,v2,x2,c1,c2,c3,c4,t1,t2,sum1,term1,k1,s1,i1,ee
    ///38      pi    =  3.14159265358979323846264338327950288419716939937510
    ///39 
    ///40      v1    =  v
    ///41      v2    =  0.5
    ///42      x2    =  v1/(v1    +  x*x)
    ///43 
    ///44      if    v1    =  1    then
    ///45      TDist =    0.5   +   atn(x)/pi
    ///46      else            'Compute pdf of Student's  t  distribution
    ///48      TDist =   Betainc(x2,v1/2,v2) 
    ///49      end    if
    ///50 
    ///51      if    abs(x) < 0.000000001    then
    ///52      TDist =    1
    ///53      end    if
    ///54      End    Function
    /// </summary>
    public class TDist
    {
        /// <summary>
        /// Log gamma function, Lanczos' implementation
        /// </summary>
        /// <param name="xx"></param>
        /// <returns></returns>
        static private double gamma(double xx)
        {
            // Only slots 1 to 6 of cof are read by the loop below.
            double[] cof = new double[7];
            double stp = 2.50662827465;
            double half = 0.5;
            double one = 1;
            double fpf = 5.5;

            double x, tmp, ser;

            cof[1] = 76.18009173;	    /* Coefficients used by the GAMMLN routine.	*/
            cof[2] = -86.50532033;
            cof[3] = 24.01409822;
            cof[4] = -1.231739516;
            cof[5] = 0.00120858003;
            cof[6] = -5.36382e-6;

            // The series is built at xx - 1 and shifted by one on each term, so the result is the
            // log of gamma(xx).
            x = xx - one;
            tmp = x + fpf;
            tmp = (x + half) * Math.Log(tmp) - tmp;
            ser = one;
            for (int j = 1; j <= 6; j++)	/* This is a log gamma calc. */
            {
                x = x + one;
                ser = ser + cof[j] / x;
            }

            double ret;
            // Returning the logarithm lets callers combine several gamma values by addition and
            // subtraction without overflowing.
            ret = tmp + Math.Log(stp * ser);
            return ret;
        }

        static private double betainc(double x, double a, double b)
        {
            /*	
             *	    betainc - Use the Cornish-Fisher expansion to compute the
             *	    incomplete beta function.
             *
             *	    Citation:
             *	       W. H. Press, B. P. Flannery, S. A. Teukolsky, and
             *	       W. T. Vetterling, Numerical Recipes in C, Cambridge
             *	       University Press, 1990.
             *
             *	    See also:
             *	       M. Abramowitz and I. A. Stegun, Handbook of Mathematical
             *	       Functions with Formulas, Graphs, and Mathematical Tables, 
             *	       Dover, 1965.
             *
             *	*/
            double cf, y, ee;
            // At the interval ends the prefactor is set to zero directly, so Math.Log is never
            // taken of 0.
            if (x == 0 || x == 1) ee = 0;
            else ee = Math.Exp(gamma(a + b) - gamma(a) - gamma(b) + a * Math.Log(x) + b * Math.Log(1 - x));

            // The continued fraction is applied on whichever side of (a+1)/(a+b+2) it suits. Above
            // that point the code uses the identity I_x(a,b) = 1 - I_(1-x)(b,a).
            if (x < (a + 1) / (a + b + 2))
                cf = ee * beta_cf(a, b, x) / a;
            else
                cf = 1 - ee * beta_cf(b, a, 1 - x) / b;
            return cf;
        }

        static private double beta_cf(double a, double b, double x)
        {
            double qab, qap, qam, am, bm, az, bz, ap, bp, app, bpp, d, em, tem, aold;
            int itmax;
            double eps;
            int m;

            /*
             *
             *	    beta_cf - Continued fraction to aid in computing the incomplete
             *	    beta function, following Press, Flannery, Teukolsky, and
             *	    Vetterling.
             *
             *	*/
            itmax = 100;
            // Iteration stops once the relative change in az is below eps, or after itmax rounds;
            // the last az is returned in either case.
            eps = 0.0000001;
            am = 1;
            bm = 1;
            az = 1;

            qab = a + b;
            qap = a + 1;
            qam = a - 1;
            bz = 1 - qab * x / qap;
            // Each round applies one even and one odd continued-fraction step. It then divides the
            // numerators and denominators by bpp, so their values stay bounded.
            for (m = 1; m <= itmax; m++)
            {
                em = m;
                tem = em + em;
                d = em * (b - m) * x / ((qam + tem) * (a + tem));
                ap = az + d * am;
                bp = bz + d * bm;
                d = -(a + em) * (qab + em) * x / ((a + tem) * (qap + tem));
                app = ap + d * az;
                bpp = bp + d * bz;
                aold = az;
                am = ap / bpp;
                bm = bp / bpp;
                az = app / bpp;
                bz = 1;
                if (Math.Abs(az - aold) < eps * Math.Abs(az)) break;
            }
            return (az);
        }

        static private double t(double x, double v)
        {
            double ret;
            ret = betainc(v / (v + x * x), v / 2, 0.5);

            // A statistic this close to zero is pinned to a tail probability of exactly 1, so getT
            // then reports 0.
            if (Math.Abs(x) < 0.000000001)
            {// 把  t检验概率值保留到小数点后9位 否则在t检验的情况下 回归收益率标准差输出结果会出现结果错误（减号）
                ret = 1;
            }
            return ret;
        }

        /// <summary>
        /// Inverts betainc by Newton iteration: it finds x with I_x(a,b) = p, starting from the
        /// mean a/(a+b).
        /// </summary>
        static private double betainv(double p, double a, double b)
        {
            int mitr;
            mitr = 100;
            double acc, r, pp, t, bf, u, tt, err;
            double x0, x1;
            int cycles;
            double machep;

            machep = 1.818989403545857e-12;
            x1 = 0;

            if (p == 0)
            {
                r = 0;
            }

            if (p == 1)
            {
                r = 1;
            }
            pp = p;
            // The starting point is clamped into the open interval by acc, which keeps the Log
            // calls below finite.
            x0 = a / (a + b);
            acc = machep;
            if (x0 < acc)
            {
                x0 = acc;
            }

            if (x0 > (1.0 - acc))
            {
                x0 = 1.0 - acc;
            }

            err = 1.0;
            cycles = 0;

            // Stops when the Newton step is small relative to x0 or to machep, or after mitr
            // cycles.
            while (err > (acc * Math.Abs(x0)) && (err > machep) && (cycles < mitr))
            {
                cycles = cycles + 1;

                if (x0 > 1.0)
                {
                    pp = 1.0;
                }
                t = betainc(x0, a, b);

                if (t > 1.0)
                {
                    t = 1.00;
                }

                tt = (a - 1.0) * Math.Log(x0);
                if (a == 1.0 && x0 == 0.0)
                {
                    tt = 0;
                }

                u = (b - 1.0) * Math.Log(1.0 - x0);
                if ((b == 1.0) && (x0 == 1.0))
                {
                    u = 0;
                }

                // bf is the beta density at x0, x0^(a-1)(1-x0)^(b-1)/B(a,b), which is the
                // derivative of betainc.
                bf = Math.Exp(tt + u - Math.Log(beta(a, b)));
                err = (t - pp) / bf;
                x1 = x0 - err;
                // A step that would leave (0,1) is replaced by a move one tenth of the way toward
                // the crossed boundary.
                if (x1 <= 0)
                {
                    x1 = x0 / 10.0;
                }

                if (x1 >= 1)
                {
                    x1 = 1.0 - (1.0 - x0) / 10.0;
                }
                x0 = x1;
            }
            // The last iterate is returned whether or not the loop converged.
            r = x1;
            return r;
        }

        /*
        *	   beta - compute the beta function of two arguments.
        *
        *	   See also:
        *	       M. Abramowitz and I. A. Stegun, Handbook of Mathematical
        *	       Functions with Formulas, Graphs, and Mathematical Tables, 
        *	       Dover, 1965.
        *
        *	   */
        static private double beta(double z, double w)
        {
            // Computes B(z,w) as the integral of x^(z-1)(1-x)^(w-1) over [0,1]. It uses midpoint
            // samples, so the endpoints, where the integrand can be infinite, are never evaluated.
            int n, k1, ck, ccc, flag;
            double s, xh, err, dd, h, r, m, incr, eps;
            double oldt = 0;
            double[] w0 = new double[10];
            double[] w1 = new double[10];

            eps = 1.0e-10;

            /*  w0 = holds step sizes
             *  w1 = holds Romberg approximations
             */

            n = 1;
            k1 = 1;
            dd = 1;
            w0[0] = dd;
            h = 0.0;
            r = h;
            w1[0] = r;

            // The loop runs at least once because err starts above eps. It makes at most 8
            // refinements, since n grows by one each pass up to 9.
            err = 1 + eps;
            while (err >= eps && n <= 9)
            {

                /* do the trapezoidal approximation */
                s = 0.0;
                // Samples the midpoints of k1 equal cells of width dd; k1 doubles and dd halves on
                // each pass.
                for (ck = 0; ck <= k1 - 1; ck++)
                {
                    xh = (ck + 0.5) * dd;
                    s = s + Math.Pow(xh, (z - 1)) * Math.Pow(1 - xh, (w - 1));
                }
                // Combines the previous trapezoid estimate h with the new midpoint sum, halving
                // the effective step.
                incr = (h + dd * s) / 2;
                n = n + 1;
                w0[n - 1] = w0[n - 2] / 2;
                oldt = incr;

                /* compute the Romberg approximation */
                flag = 0;
                // Builds a reciprocal-difference table over the estimates, using the step sizes
                // stored in w0.
                for (ccc = 2; ccc <= n; ccc++)
                {
                    m = oldt - w1[ccc - 2];
                    if (flag == 0)
                    {
                        // A difference too small to change 1 when added to it would cause a
                        // division by nearly zero. The flag stops further divisions and a large
                        // value is stored instead.
                        if (Math.Abs(m) + 1 == 1)
                        {
                            flag = 1;
                        }
                        else
                        {
                            oldt = (w0[n - 1] - w0[ccc - 2]) / m;
                        }
                    }
                }

                w1[n - 1] = oldt;

                if (flag != 0)
                {
                    w1[n - 1] = 1.0e+35;
                }
                oldt = w1[n - 1];
                // Folds the table back into a single extrapolated value. Successive values are
                // compared to decide convergence.
                for (ccc = n; ccc >= 2; ccc--)
                {
                    oldt = w1[ccc - 2] - w0[ccc - 2] / oldt;
                }
                err = Math.Abs(oldt - r);
                r = oldt;
                h = incr;
                dd = dd / 2;
                k1 = k1 + k1;
            }

            return oldt;
        }

        /// <summary>
        /// v is the t statistic and n the degrees of freedom. For v=1 and n=1, p comes out at about
        /// 0.5.
        /// </summary>
        static public void getT(double v, int n, out double p)
        {
            // One minus the two-sided tail gives the central probability P(|T| <= |v|).
            p = 1 - t(v, n);
        }

    }

    /// <summary>
    /// Maps a SupportedLanguage value to a concrete lexer and parser; FS is the only value handled.
    /// </summary>
    public class ParserFactory
    {
        public static ILexer CreateLexer(SupportedLanguage language, TextReader textReader)
        {
            switch (language)
            {
                case SupportedLanguage.FS:
                    return new Lexer(textReader);
                default:
                    throw new NotSupportedException(language + " not supported.");
            }
        }

        public static IParser CreateParser(SupportedLanguage language, TextReader textReader)
        {
            // The lexer is built first, so an unsupported language throws from CreateLexer before
            // this switch is reached.
            ILexer lexer = CreateLexer(language, textReader);
            switch (language)
            {
                case SupportedLanguage.FS:
                    return new Parser(lexer);
                default:
                    throw new NotSupportedException(language + " not supported.");
            }
        }
    }
}
