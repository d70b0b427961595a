using System;
using System.Collections.Generic;

namespace AI
{
    public class ProportionValue<T>
    {
        public double Proportion;
        public T Value;
    }     

    public static class ProportionValue
    {
        static Random random = new Random();

        public static ProportionValue<T> Create<T>( double proportion, T value)
        {
            return new ProportionValue<T>
            {
                Proportion = proportion,
                Value = value
            };
        }

        /// <summary>
        /// Walks the items, taking each share off one draw in [0,1). Example: shares 0.2 and 0.8
        /// with draw 0.5. The first fails, leaving 0.3, which is below 0.8, so the second is
        /// chosen. Shares are divided by the total of the collection's proportions.
        /// </summary>
        public static T ChooseByRandom<T>(this IEnumerable<ProportionValue<T>> collection)
        {
            double rnd = random.NextDouble(), sum = 0;
            foreach (ProportionValue<T> item in collection) sum += item.Proportion;
            foreach (ProportionValue<T> item in collection)
            {
                double dp = item.Proportion / sum;
                if (rnd < dp)
                    return item.Value;
                rnd -= dp;
            }
            throw new InvalidOperationException("The proportions in the collection do not add up to 1.");
        }
    }
}
