using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    /// <summary>First-commit scripts that need only the engine, run on the engine stand-in.</summary>
    public class EngineTests
    {
        public EngineTests()
        {
            string dir = NewDataPath();
            Directory.CreateDirectory(dir);
            EngineLoop.Reset(dir);
        }

        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        [Fact]
        public void ScreensAsPanelsGivesEachCameraItsShareOfTheWidth()
        {
            Camera[] cameras = new Camera[4];
            for (int i = 0; i < cameras.Length; i++)
            {
                cameras[i] = new GameObject("Camera" + i).AddComponent<Camera>();
            }
            ScreensAsPanels panels = new GameObject("Panels").AddComponent<ScreensAsPanels>();
            Set(panels, "cameras", cameras);

            EngineLoop.Frame();

            for (int i = 0; i < cameras.Length; i++)
            {
                Assert.Equal(new Rect(270 * i, 0, 270, 1920), cameras[i].pixelRect);
            }
        }

        [Fact]
        public void FPSCounterShowsTheSmoothedFrameTime()
        {
            new GameObject("FPS").AddComponent<FPSCounter>();

            // One 1/30 s frame moves the average a tenth of the way up from 0.
            EngineLoop.Frame();

            Assert.Equal("3.3 ms (300 fps)", GUI.lastLabel);
        }

        [Fact]
        public void ABTestSelectionCellHighlightsOneOption()
        {
            GameObject option = new GameObject("Option");
            ABTestOptionItem item = option.AddComponent<ABTestOptionItem>();
            Set(item, "m_background", option.AddComponent<Image>());
            Set(item, "m_text", option.AddComponent<Text>());
            ABTestSelectionCell cell = new GameObject("Cell").AddComponent<ABTestSelectionCell>();
            Transform root = new GameObject("Root").transform;
            Set(cell, "m_prefabOption", option);
            Set(cell, "m_testName", new GameObject("Name").AddComponent<Text>());
            Set(cell, "m_optionItemRoot", root);

            cell.Initialise("shop_price", new[] { "A", "B", "C" });
            ABTestOptionItem[] items = root.GetComponentsInChildren<ABTestOptionItem>();
            Assert.Equal("A", cell.GetSelectedCode());
            Assert.Equal(new[] { "A", "B", "C" }, Array.ConvertAll(items, i => i.GetComponent<Text>().text));
            Assert.Equal(Color.green, items[0].GetComponent<Image>().color);

            items[2].OnSelected();

            Assert.Equal("C", cell.GetSelectedCode());
            Assert.Equal(new[] { Color.white, Color.white, Color.green }, Array.ConvertAll(items, i => i.GetComponent<Image>().color));
        }
    }
}
