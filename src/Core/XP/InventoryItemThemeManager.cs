using Core.Utils;
using EvrarioObjects;

namespace Core.XP
{
    /// <summary>
    /// Links inventory items to the game's themes. In this game every such item is a dice skin,
    /// whose client id is the skin's name.
    /// </summary>
    public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
    {
        public const string CATEGORY_DICE = "dice";

        public InventoryItemAccessor GetItemInformation(InventoryItem item)
        {
            ShopDiceSkin skin = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromInventoryItem(item);
            InventoryItemAccessor accessor = new InventoryItemAccessor();
            accessor.clientID = item.clientID;
            accessor.category = CATEGORY_DICE;
            accessor.categoryLocalisationKey = "XPRewardScreen.CategoryDice";
            accessor.localisationKey = skin != null ? skin.defaultTitle : item.clientID;
            accessor.displayImage = skin != null ? skin.sprite : null;
            return accessor;
        }

        public void EquipItem(InventoryItem item)
        {
            ShopDiceSkin skin = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromInventoryItem(item);
            if (skin != null)
            {
                MonoSingleton<ThemeManager>.Instance.SetCurrentDiceSkin(skin);
            }
        }
    }
}
