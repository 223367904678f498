namespace Obnerix
{
    /// <summary>
    /// WorldManager's inspector values as they were at launch, kept so DebugSettings can reset to
    /// them.
    /// </summary>
    public static class InitialVariables
    {
        public static int _fieldColumns;
        public static int _fieldRows;
        public static float _speedInitial;
        public static int _speedIncreaseStart;
        public static int _speedIncreseSteps;
        public static float _speedMax;
        public static float _speedAdditionValue;
    }
}
