namespace System.Qizx.Api
{
    /// <summary>An item of the XQuery data model (node or atomic value).</summary>
    public interface Item { }

    /// <summary>The type of an item.</summary>
    public interface ItemType
    {
        ItemType GetSuperType();
    }

    /// <summary>A sequence of items handed to API users.</summary>
    public interface ItemSequence { }

    /// <summary>Creates items, sequences, names and types.</summary>
    public interface ItemFactory { }

    /// <summary>A sequence type: item type plus occurrence.</summary>
    public interface ISequenceType { }
}
