/*
 * Drives a debug panel that shows build and player details and lets a tester edit the current
 * level's number and shape probabilities. It can also jump to a level, restart dice trays, wipe
 * PlayerPrefs and unlock every dice skin. ToggleState fills the probability fields from the level,
 * and the Recalculate methods later write edited fields back into the level's probability arrays.
 * Start destroys the panel's GameObject, and Destroy takes effect after the current frame's
 * update, so these handlers only run if they are called before then.
 */
using System;
using System.Xml.Serialization;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

    public class DebuggingGUI : MonoBehaviour
    {
        [SerializeField] private InputField m_levelInput;
        [SerializeField] private GameObject UI;
        [SerializeField] private InputField[] m_numberProbabilities;
        [SerializeField] private InputField[] m_shapeProbabilities;
        [SerializeField] private Text m_versionNumber;
        [SerializeField] private Text m_playerID;
        [SerializeField] private Text m_gameSettingsDebugVersion;
        [SerializeField] private Text m_buttonPressCount;
        [SerializeField] private Text m_abGroup;
        [SerializeField] private Button m_buttonPressTest;

        void Start()
        {
            Destroy(this.gameObject);
        }
        
        public void ToggleState(bool isOn)
        {
            if (isOn)
            {
                TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
                // The label joins a fixed build string, the running application version and the
                // stored "save_version", which shows as empty when nothing was saved.
                m_versionNumber.text = "Version: 1.8.1.4904" + " Editor Version: " + Core.Utils.Application.GetApplicationVersion() + " SavedVersion: " + SaveDataManager.GetString("save_version", string.Empty);
                m_playerID.text = "PlayerID: " + MonoSingleton<PlayerHandler>.Instance.GetPlayerID();
                m_abGroup.text = "ABGroup: " + gameSettings.abGroup;
                m_gameSettingsDebugVersion.text = "settings debug version: " + gameSettings.debugVersion;
                TensServerObjects.LevelSettings level = MonoSingleton<LevelManager>.Instance.GetCurrentLevel();

                for (int i = 0; i < m_numberProbabilities.Length; ++i)
                {
                    // Only empty fields are filled, so values a tester has typed survive closing
                    // and reopening the panel. Index i reads the level array, so that array must
                    // be at least as long as the field list.
                    if (string.IsNullOrEmpty(m_numberProbabilities[i].text) && level.numberProbabilities != null)
                    {
                        m_numberProbabilities[i].text = "" + level.numberProbabilities[i];
                    }
                }
                
                 for (int i = 0; i < m_shapeProbabilities.Length; ++i)
                {
                    if (string.IsNullOrEmpty(m_shapeProbabilities[i].text) && level.shapeProbabilities != null)
                    {
                        m_shapeProbabilities[i].text = "" + level.shapeProbabilities[i];
                    }
                }
            }
        }

        public void RegenerateDiceInTray()
        {
            var trays = (DiceGroupTray[])FindObjectsOfType(typeof(DiceGroupTray));
            if (trays.Length > 0)
            {
                for (int i = 0; i < trays.Length; i++)
                {
                    // Only trays that are active in the hierarchy are restarted; inactive ones
                    // keep their current dice.
                    if (trays[i].gameObject.activeInHierarchy)
                    {
                        trays[i].Restart();
                    }
                }
            }
        }

        public void RecalculateNumberProbabilities()
        {
            TensServerObjects.LevelSettings level = MonoSingleton<LevelManager>.Instance.GetCurrentLevel();
            for (int i = 0; i < m_numberProbabilities.Length; ++i)
            {
                if (!string.IsNullOrEmpty(m_numberProbabilities[i].text))
                {
                    // float.Parse uses the current culture and throws FormatException on
                    // non-numeric text. For example, "0.5" can fail where the decimal separator is
                    // a comma.
                    level.numberProbabilities[i] = float.Parse(m_numberProbabilities[i].text);
                }
            }
        }

        public void RecalculateShapeProbabilities()
        {
            TensServerObjects.LevelSettings level = MonoSingleton<LevelManager>.Instance.GetCurrentLevel();
            for (int i = 0; i < m_shapeProbabilities.Length; ++i)
            {
                if (!string.IsNullOrEmpty(m_shapeProbabilities[i].text))
                {
                    // Same parsing rules as the number probabilities: each non-empty field
                    // overwrites the shape probability at the same index.
                    level.shapeProbabilities[i] = float.Parse(m_shapeProbabilities[i].text);
                }
            }
        }
        
        
        public void ClearAllData()
        {
            // Removes every PlayerPrefs key for the app, not only debug values.
            PlayerPrefs.DeleteAll();
        }

        public void GoToLevel()
        {
            // Subtract one here because the debug Mode is in level, not index
            int toLevel = int.Parse(m_levelInput.text) - 1;
            // Typing 3 sets index 2. int.Parse above throws on empty or non-numeric text, so in
            // that case neither the level nor the screen changes.
            MonoSingleton<LevelManager>.Instance.SetCurrentLevel(toLevel);
            TensScreenManager.ReplaceScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN, false);
        }

        public void UnlockAllDice()
        {
            ShopDiceSkin[] shopDiceSkins = MonoSingleton<ThemeManager>.Instance.GetShopDiceSkins();
            for (int i = 0; i < shopDiceSkins.Length; ++i)
            {
                EvrarioObjects.Product product = MonoSingleton<ThemeManager>.Instance.GetProductFromDiceSkin(shopDiceSkins[i]);
                // Each skin's product is granted through the inventory manager before the theme
                // manager marks that skin as unlocked.
                MonoSingleton<Evrario.Market.InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
                MonoSingleton<ThemeManager>.Instance.UnlockSkin(shopDiceSkins[i]);
            }
        }
    }
