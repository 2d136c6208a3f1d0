/*
 * Holds one item whose count is stored in PlayerPrefs under the item's Id. The count is loaded at
 * construction and falls back to the start quantity when nothing is stored. Add and Use re-read
 * the stored value before changing and saving it, so each call works from what is persisted.
 */
using System.Collections.Generic;
using UnityEngine;

public class Item
{
    public Item(string id, ItemType itemType, string name, IList<float> prices, IList<int> quantities, int startQuantity)
    {
        Id = id;
        ItemType = itemType;
        Name = name;
        Prices = prices;
        Quantities = quantities;
        StartQuantity = startQuantity;
        Quantity = PlayerPrefs.GetInt(Id, StartQuantity);
    }

    public string Id { get; private set; }

    public ItemType ItemType { get; private set; }

    public string Name { get; private set; }

    public IList<int> PriceByPoints { get; private set; }

    public int Quantity { get; private set; }

    /// <summary>
    /// Prices and Quantities are parallel lists: Prices[i] buys Quantities[i] units.
    /// </summary>
    public IList<float> Prices { get; private set; }

    public IList<int> Quantities { get; private set; }

    private int StartQuantity { get; set; }

    #region Methods

    public void Add(int quantity)
    {
        Quantity = PlayerPrefs.GetInt(Id, StartQuantity);
        Quantity += quantity;
        PlayerPrefs.SetInt(Id, Quantity);
        PlayerPrefs.Save();
    }

    public bool Use(int quantity)
    {
        Quantity = PlayerPrefs.GetInt(Id, StartQuantity);
        // For example, with 2 stored, Use(3) returns false and leaves the count unchanged.
        if (Quantity < quantity)
        {
            return false;
        }

        Quantity -= quantity;
        PlayerPrefs.SetInt(Id, Quantity);
        PlayerPrefs.Save();
        return true;
    }

    #endregion // Methods
}
