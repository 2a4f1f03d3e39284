namespace BRITEZA.IndexCenterCore
{
    /// <summary>
    /// Base for formula statements. An absent statement is the shared NullStatement, which
    /// callers compare by reference.
    /// </summary>
    public abstract class Statement : AbstractNode
    {
        public static NullStatement Null
        {
            get
            {
                return NullStatement.Instance;
            }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }
    }
}
