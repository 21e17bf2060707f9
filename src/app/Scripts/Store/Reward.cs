/// <summary>
/// Base for store items with an id, title, des, icon name and diamond count; subclasses implement
/// onBuy.
/// </summary>
public abstract class ItemData
{
    public int id;
    public string title;
    public string des;

    public string iconName;
    public int diamond;
    public abstract void onBuy();
}
