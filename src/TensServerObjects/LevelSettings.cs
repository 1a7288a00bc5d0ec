/*
 * Defines server documents that hold a level's configuration and the lives settings. Each
 * registers field-to-key mappings in AddMappings through expression lambdas. LevelSettings orders
 * by level number through IComparable, so a list of them can be ordered with Sort. GridData and
 * LifePack are smaller mapped objects nested in their parents.
 */
using System;
using Evrario;
using System.Linq.Expressions;
using Core.Debugging;
using EvrarioObjects;

namespace TensServerObjects
{
    [Serializable]
    public class LevelSettings : ServerObjectDocument, IComparable<LevelSettings>
    {

        public float[] numberProbabilities = null;
        public float[] shapeProbabilities = null;
        public GridData[] gridData = null;
        public int gridWidth;
        public int gridHeight;
        public int starPlayRequirement;
        public int[] starThresholds = null;
        public int levelNumber;

        public LevelSettings()
        {
        }

        protected override void AddMappings()
        {
            // Registers the base document mappings before the level fields.
            base.AddMappings();

            AddMapping("number_probabilities", () => this.numberProbabilities);
            AddMapping("shape_probabilities", () => this.shapeProbabilities);
            AddMapping("grid_data", () => this.gridData);
            AddMapping("grid_width", () => this.gridWidth);
            AddMapping("grid_height", () => this.gridHeight);
            AddMapping("star_play_requirement", () => this.starPlayRequirement);
            AddMapping("star_thresholds", () => this.starThresholds);
            AddMapping("level_number", () => this.levelNumber);
        }

        /// <summary>
        /// Orders by levelNumber alone. Level 3 against level 7 gives a negative value, equal
        /// numbers give 0, and a null other sorts before this.
        /// </summary>
        public int CompareTo(LevelSettings otherLevel)
        {
            if (otherLevel == null)
            {
                return 1;
            }

            return this.levelNumber.CompareTo(otherLevel.levelNumber);
        }

        [Serializable]
        public class GridData : ServerObjectBase
        {
            public int index;
            public string type;

            public GridData() { }

            protected override void AddMappings()
            {
                AddMapping("index", () => this.index);
                AddMapping("type", () => this.type);
            }
        }
    }

    [Serializable]
    public class LivesSettings : ServerObjectBase
    {
        // LIVES

        public bool enabled = false;

        public bool videoForLivesEnabled = false;

        public LifePack lifePack1;
        public LifePack lifePack2;
        public LifePack lifePack3;

        // time
        public long replenishTime;

        // max lives to replenish
        public int maxReplenishLives;

        // starting lives
        public int startingLives;

        public int difficultyCap;

        public float difficultyMultiplierL;
        public float difficultyMultiplierSix;
        public float difficultyMultiplierZero;

        public LivesSettings() { }

        /// <summary>
        /// Keys here are camelCase, matching the field names, unlike the snake_case keys used by
        /// LevelSettings.
        /// </summary>
        protected override void AddMappings()
        {
            AddMapping("enabled", () => this.enabled);

            AddMapping("lifePack1", () => this.lifePack1);
            AddMapping("lifePack2", () => this.lifePack2);
            AddMapping("lifePack3", () => this.lifePack3);

            AddMapping("replenishTime", () => this.replenishTime);

            AddMapping("maxReplenishLives", () => this.maxReplenishLives);

            AddMapping("startingLives", () => this.startingLives);

            AddMapping("difficultyMultiplierL", () => this.difficultyMultiplierL);
            AddMapping("difficultyMultiplierSix", () => this.difficultyMultiplierSix);
            AddMapping("difficultyMultiplierZero", () => this.difficultyMultiplierZero);

            AddMapping("difficultyCap", () => this.difficultyCap);

            AddMapping("videoForLivesEnabled", () => this.videoForLivesEnabled);
        }

        [Serializable]
        public class LifePack : ServerObjectBase
        {
            public bool enabled = false;
            public int lives;

            public LifePack() { }

            protected override void AddMappings()
            {
                AddMapping("enabled", () => this.enabled);
                AddMapping("lives", () => this.lives);
            }
        }
    }
}
