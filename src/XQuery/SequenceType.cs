namespace System.Qizx.XQuery
{
    
    
    /// <summary>
    /// A class that represents the SequenceType of an XQuery expression.
    /// </summary>
    public class SequenceType:XQType, Qizx.Api.ISequenceType
    {
        
        private XQItemType _itemType;

        /// <summary>Gets the item type of the sequence. </summary>
        /// <value>an ItemType object.</value>
        public override Qizx.Api.ItemType ItemType
        {
            get
            {
                return _itemType;
            }
        }

        /// <summary>
        /// Gets an integer value telling how many times the item type is repeated.
        /// </summary>
        public override int Occurrence
        {
            get
            {
                return occ;
            }
        }
        private int occ = 2;
        
        /// <summary>
        /// Makes a new sequence type.
        /// </summary>
        /// <param name="itemType">the item type of the sequence.</param>
        public SequenceType(XQItemType itemType)
        {
            this._itemType = itemType;
        }
        
        /// <summary>
        /// Makes a new sequence type.
        /// </summary>
        /// <param name="itemType">the item type of the sequence.</param>
        /// <param name="occ">the recurrence flags of the item type in the sequence.</param>
        public SequenceType(XQItemType itemType, int occ)
        {
            this._itemType = itemType;
            this.occ = occ;
        }
        
        public override XQItemType itemType()
        {
            return _itemType;
        }
        
        public override bool isOptional()
        {
            return XQType.isOptional(occ);
        }
        
        public override bool isRepeatable()
        {
            return XQType.isRepeatable(occ);
        }
        
        public override string toString(BasicStaticContext ctx)
        {
            string result = _itemType.toString(ctx);
            switch (occ)
            {
                
                case 0: 
                    return result + "?";
                
                case 3: 
                    return result + "+";
                
                case 2: 
                    return result + "*";
                
                default: 
                    return result;
                
            }
        }
        
        /// <summary>
        /// Gets a compact string representation of the sequence.
        /// </summary>
        /// <returns>
        /// an XQuery representation of the sequencetype.
        /// </returns>
        /// <example>Example: "book*" denotes a sequence of book elements.</example>
        /// <remarks>Caution: known namespaces are represented with an unusual prefix (_ns<i>N</i>).
        /// Use ToString(BasicStaticContext ctx) to obtain the usual representation.</remarks>
        /// <seealso cref="toString(BasicStaticContext)"/>
        public override string ToString()
        {
            string result = _itemType.ToString();
            switch (occ)
            {
                
                case 0: 
                    return result + "?";
                
                case 3: 
                    return result + "+";
                
                case 2: 
                    return result + "*";
                
                default: 
                    return result;
                
            }
        }

        public override bool acceptsItem(XQItem item)
        {
            return _itemType.acceptsItem(item);
        }

        public override bool accepts(XQType valueType)
        {
            XQItemType vtype = valueType.itemType();
            if (vtype == XQType.NONE)
                return isOptional(); // empty sequence accepted if this type is optional
            else
                return _itemType.accepts(vtype);
        }
        
        public override XQValue convertFromObject(System.Object obj)
        {
            if (!XQType.isRepeatable(occ))
            {
                return _itemType.convertFromObject(obj);
            }
            else
                return _itemType.convertFromArray(obj);
        }
        
        public override System.Object convertToObject(Op.Expression expr, Focus focus, EvalContext context)
        {
            if (!XQType.isRepeatable(occ))
            {
                return _itemType.convertToObject(expr, focus, context);
            }
            else
            {
                try
                {
                    return _itemType.convertToArray(expr.eval(focus, context));
                }
                catch (XQTypeException te)
                {
                    context.error(expr, te);
                    return null;
                }
            }
        }

        public override Qizx.Api.ItemType GetSuperType()
        {
            return ItemType.GetSuperType();
        }

        public override bool IsSubTypeOf(Qizx.Api.ItemType type)
        {
            return false;
        }
    }
}
