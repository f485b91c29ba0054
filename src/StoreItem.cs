/*
 * Data asset for one purchasable item: currency, price, granted value, store product id and
 * whether it is consumable. Price and value are kept as ObscuredInt and ObscuredFloat.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "StoreItem", menuName = "ScriptableObject/StoreItem", order = 1)]
public class StoreItem : ScriptableObject
{
	public int id;
	public E_Currency currency;
	public ObscuredInt price;
	public ObscuredFloat value;
	public string productId;
	public bool isConsumable;

	/// <summary>
	/// Unity does not serialize auto-properties, so this holds only what runtime code assigns.
	/// </summary>
	public string DisplayPrice { get; set; }

	public override string ToString()
	{
		return string.Format("[StoreItem: DisplayPrice={0} currency={1} price={2} value={3} productId={4} isConsumable={5}]", new object[] {
			DisplayPrice,
			currency,
			price,
			value,
			productId,
			isConsumable
		});
	}
}
