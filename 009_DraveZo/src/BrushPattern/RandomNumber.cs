using System;

namespace DraveZo.BrushPattern
{
    /// <summary>
    /// Picks which dab of a pattern is stamped next, so a stroke does not repeat one image.
    /// </summary>
    public class RandomNumber
    {
        private static RandomNumber _instance;
        private readonly Random _random = new Random();

        public static RandomNumber GetInstance()
        {
            if (_instance == null)
                _instance = new RandomNumber();
            return _instance;
        }

        public int GetRandomPatternIndex(PatternID id)
        {
            return _random.Next(BrushPatternLookupTable.PatternCount);
        }
    }
}
