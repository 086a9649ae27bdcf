/*
 * Builds a string of random decimal digits from one shared Random.
 */
using System;

namespace SyreBex.Utils.Helpers
{
    public class RandomHelper
    {
        static Random random = new Random();
        public static string GetRandom(int length)
        {
            string data = "";
            for (int i = 0; i < length; i++)
            {
                // The first digit comes from 1–9, so there is no leading zero. A length of 0 or
                // less gives "".
                if(i==0)
                    data += random.Next(1, 10);
                else
                {
                    data += random.Next(0, 10);                    
                }
            }
            return data;
        }
    }
}
