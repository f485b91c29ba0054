/*
 * Data asset for one world: its index, the range of level indexes it spans, whether it is paid,
 * and two store item ids that are resolved when read.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "World", menuName = "ScriptableObject/World", order = 1)]
public class World : ScriptableObject
{
    public int index;
    public int firstLevelIndex;
    public int lastLevelIndex;
    public bool isPaid;
    public int storeItemMoneyId;
    public int storeItemCoinId;

    /// <summary>
    /// Each access looks the id up in StoreController's StoreItems, so both ids must be valid there
    /// when either property is read.
    /// </summary>
    public StoreItem StoreItemMoney { get { return SingletonResources<StoreController>.Instance.StoreItems[storeItemMoneyId]; } }

    public StoreItem StoreItemCoin { get { return SingletonResources<StoreController>.Instance.StoreItems[storeItemCoinId]; } }

    public override string ToString()
    {
        return string.Format("[World] index: {0}, firstLevelIndex: {1}, lastLevelIndex: {2}, isPad: {3}", index, firstLevelIndex, lastLevelIndex, isPaid);
    }
}
