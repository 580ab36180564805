/*
 * Holds one level's saved score, time in seconds and stars.
 */
namespace AssemblyCSharp
{
    public class LevelResult
    {
        public int levelNumber;
        public int score;
        public int seconds;
        public int stars;
    }
}
