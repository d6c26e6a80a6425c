/*
 * Singleton that keeps progress in LevelsInfo.xml and loads levels by number. PassedLevels holds
 * the best score of each level at index number - 1, and TotalScore sums every level except the
 * current one. LoadLevel reads LevelN.xml, points its map at LevelN.tmx and initialises it. Init
 * swaps the instance for the copy in storage, or for XmlManager.Load of the same name when storage
 * has none.
 */
using LodeRunner.Helpers;
using LodeRunner.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using System.Xml.Serialization;
using Utilities.Managers;
namespace LodeRunner.Managers
{
    public class LevelManager
    {
        public bool Shown { get; set; }
        public bool UserChanged { get { return _userChanged; } set { _userChanged = value; } }
        public string UserName { get { return _userName; } set { _userName = value; } }
        public int TotalScore { get { return _currentScore; } }
        public int CurrentLevelNo { get { return _currentLevelNo; } set { _currentLevelNo = value; } }
        public int[] PassedLevels = new int[63];
        private int _currentLevelNo=1;
        private int _currentScore;
        private bool _userChanged;
        private string _userName;
        private static LevelManager _instance;
        public static LevelManager Instance { get { return _instance; } }
        static LevelManager() { _instance = new LevelManager(); }
        [XmlIgnore]
        public Level CurrentLevel { get; set; }
        public void Init()
        {
            _currentLevelNo = 1;
            // _currentLevelNo was set on the old instance, so the level loaded is whatever number
            // the loaded object holds.
            _instance = XmlManager<LevelManager>.LoadFromStorage("LevelsInfo.xml");
            if (_instance == null)
                _instance = XmlManager<LevelManager>.Load("LevelsInfo.xml");
            _instance.LoadLevel();
        }

        public void UpdateScore(int score)
        {
            if (PassedLevels[CurrentLevelNo - 1] < score)
                PassedLevels[CurrentLevelNo - 1] = score;
        }

        public void LoadNextLevel()
        {
            _currentLevelNo++;
            LoadLevel();
        }
        public void LoadLevel()
        {
            // Example: PassedLevels starting 100, 200, 300 with level 2 current gives 400.
            _currentScore = 0;
            //count current score
            for (int i = 0; i < PassedLevels.Count(); i++)
            {
                if (i + 1 != CurrentLevelNo)
                    _currentScore += PassedLevels[i];
            }
            GameManager.Instance.LevelText = _currentLevelNo.ToString();
            string levelName = string.Format("Level{0}.xml", _currentLevelNo);
            CurrentLevel = XmlManager<Level>.Load(levelName);
            CurrentLevel.MapPath = String.Format("Level{0}.tmx", _currentLevelNo);
            CurrentLevel.Init(true);
            // Shown is public and saved with the rest, so after a Save the request does not
            // repeat.
            if (_currentLevelNo == 10 && !Shown)
            {
                Game1.Instance.FireRequestRating();
                Shown = true;
            }
        }

        internal void Save()
        {
            XmlManager<LevelManager>.Save("LevelsInfo.xml", this);
        }

        public bool SelectLevel(int curLevel)
        {
            // curLevel is a zero-based index, and only a level with a nonzero best score can be
            // picked; index 2 loads Level3.
            if (PassedLevels[curLevel] != 0)
            {
                _currentLevelNo = curLevel + 1;
                LoadLevel();
                return true;
            }
            return false;
        }
    }
}
