/*
 * Checks expert-mode ownership by looking up its inventory item by client ID. It returns false if
 * no such item exists; otherwise it asks the manager whether the player owns it.
 */
using Core.Utils;
using Evrario.Market;
using EvrarioObjects;

public class TensInventoryItems : InventoryItems
{
	public const string EXPERT_MODE_CLIENT_ID = "inventory_expert_mode";
	public const string DICE_COLOUR_DOT_CLIENT_ID = "Dice Skin 0 Colour Dot";
	
	public static bool HasPurchasedExpertMode()
	{
		bool isOwned = false;
		InventoryItem inventoryItem = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID(EXPERT_MODE_CLIENT_ID);
		if(inventoryItem != null)
		{
			isOwned = MonoSingleton<InventoryItemManager>.Instance.GetPlayerOwnsInventoryItem(inventoryItem);
		}
		return isOwned;
	}
}
