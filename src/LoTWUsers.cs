using EngineLibrary;

namespace ZalleDor
{
    public static class LoTWUsers
    {
        public static bool CheckIfInList(string call)
        {
            // This always returns false, whatever call is passed in, so callers never see a call
            // as listed.
            return false;
        }

    }
}
