using UnityEngine;

/// <summary>
/// The data one row of a scroll list shows; each kind of row has its own subclass.
/// </summary>
public class ItemDataBase
{
}

public class ItemDataIcon : ItemDataBase
{
    public Sprite sprite;

    public ItemDataIcon(Sprite sprite)
    {
        this.sprite = sprite;
    }
}

/// <summary>
/// A store row: the store entry (id, name, price from the server) with its master record.
/// </summary>
public class StoreData<T> : ItemDataBase
{
    public int id;
    public string name;
    public int price;
    public T config;

    public StoreData(StoreBase store, T config)
    {
        id = store.id;
        name = store.name;
        price = store.price;
        this.config = config;
    }

    public StoreData(SpecialItem item, T config)
    {
        id = item.id;
        name = item.name;
        price = item.price;
        this.config = config;
    }

    public StoreData(int id, T config)
    {
        this.id = id;
        this.config = config;
    }
}

/// <summary>
/// A ghost to race against: its id, the record it comes from, the rider's name and icon.
/// </summary>
public class GhostData<T> : ItemDataBase
{
    public int id;
    public T data;
    public string name;
    public string iconUrl;

    public GhostData(int id, T data, string name)
    {
        this.id = id;
        this.data = data;
        this.name = name;
        iconUrl = data is GhostInfo ghost ? ghost.iconUrl : data is ResultGame result ? result.iconUrl : null;
    }
}
