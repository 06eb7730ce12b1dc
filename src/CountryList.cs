using System.Collections.Generic;

namespace ZalleDor
{
    public static class CountryList
    {
        public static List<string> countryNameUnique = new List<string>();
        public static int countryCounterUnique;
    }
}
