namespace Brarobex.DB
{
    /// <summary>
    /// Callback handed an item and its index; the returned object is left to the caller.
    /// </summary>
    public delegate object ItemDeligate(object sender, dbItem item, int index);
}
