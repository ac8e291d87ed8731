namespace Brarobex.DB
{
    /// <summary>
    /// Order in which tree nodes are visited during a walk.
    /// </summary>
    public enum SearchEnum
    {
        PreOrder,
        InOrder,
        PostOrder
    }
}
