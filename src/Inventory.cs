/*
 * Holds counts of four item kinds. AddItem raises a count by one unless the kind is at its cap,
 * and returns whether it did. The axe is capped at one whatever maxItemsPerType is, and a
 * successful axe add raises AxeCountChanged with the new count. TrySpendBoards removes boards
 * all-or-nothing.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
    [SerializeField] private int boardCount;
    [SerializeField] private int candleCount;
    [SerializeField] private int amuletCount;
    [SerializeField] private int axeCount;
    [Header("Collected Items")]
    [Min(1)]
    [SerializeField] private int maxItemsPerType = 10;

    public int BoardCount => boardCount;
    public int CandleCount => candleCount;
    public int AmuletCount => amuletCount;
    public int AxeCount => axeCount;
    public int MaxItemsPerType => maxItemsPerType;

    /// <summary>
    /// Within this class, raised only from AddItem on a successful axe pickup.
    /// </summary>
    public event System.Action<int> AxeCountChanged;

    public bool AddItem(Item.ItemType itemType)
    {
        switch (itemType)
        {
            case Item.ItemType.Board:
                if (boardCount >= maxItemsPerType) return false;
                boardCount++;
                return true;
            case Item.ItemType.Candle:
                if (candleCount >= maxItemsPerType) return false;
                candleCount++;
                return true;
            case Item.ItemType.Amulet:
                if (amuletCount >= maxItemsPerType) return false;
                amuletCount++;
                return true;
            case Item.ItemType.Axe:
                // The axe has its own cap of one and ignores maxItemsPerType.
                if (axeCount >= 1) return false;
                axeCount++;
                AxeCountChanged?.Invoke(axeCount);
                return true;
            default:
                return false;
        }
    }

    public bool TrySpendBoards(int amount)
    {
        // A zero or negative amount succeeds without changing anything: TrySpendBoards(-3) returns
        // true.
        if (amount <= 0)
        {
            return true;
        }

        // All-or-nothing: with 2 boards, spending 3 fails and leaves 2.
        if (boardCount < amount)
        {
            return false;
        }

        boardCount -= amount;
        return true;
    }
}
