/*
 * Creates the game's five items once, at construction, and hands them out by ItemType through
 * GetItem or the indexer. A type that is not registered throws KeyNotFoundException. Each item
 * starts from its saved count, or from the start quantity given here when none is saved.
 */
using System.Collections.Generic;

public class ItemsManager
{
    public ItemsManager()
    {
        RegisterItems();
    }

    private IDictionary<ItemType, Item> Items { get; set; }

    #region Methods

    private void RegisterItems()
    {
        Items = new Dictionary<ItemType, Item>();
        const int startNuts = 0;

        Items[ItemType.GoldenNut] = new Item(Constants.VirtualItemId(ItemType.GoldenNut), ItemType.GoldenNut,
            Strings.Get(StringsKeys.GoldenNutDisplayName), new float[0], new int[0], 0);
        // The nut prices go into the store offer text, while the skip prices are deducted from the
        // nut count by the pause menu's skip trade.
        Items[ItemType.Nut] = new Item(Constants.VirtualItemId(ItemType.Nut), ItemType.Nut,
            Strings.Get(StringsKeys.NutDisplayName), new[] { 1.99f, 4.99f, 9.99f, 19.99f },
            new[] { 200, 800, 2000, 10000 },
            startNuts);
        Items[ItemType.Shield] = new Item(Constants.VirtualItemId(ItemType.Shield), ItemType.Shield,
            Strings.Get(StringsKeys.ShieldDisplayName), new[] { 50, 100, 250f }, new[] { 3, 10, 50 }, 1);
        Items[ItemType.Checkpoint] = new Item(Constants.VirtualItemId(ItemType.Checkpoint), ItemType.Checkpoint,
            Strings.Get(StringsKeys.CheckpointDisplayName), new[] { 70f, 140f, 400f }, new[] { 3, 10, 50 }, 1);
        Items[ItemType.Skip] = new Item(Constants.VirtualItemId(ItemType.Skip), ItemType.Skip,
            Strings.Get(StringsKeys.SkipDisplayName), new[] { 125, 250, 850f }, new[] { 3, 10, 50 }, 0);
    }

    public Item GetItem(ItemType itemType)
    {
        return Items[itemType];
    }

    #endregion // Methods

    #region Operators

    public Item this[ItemType itemType]
    {
        get { return Items[itemType]; }
    }

    #endregion // Operators
}
