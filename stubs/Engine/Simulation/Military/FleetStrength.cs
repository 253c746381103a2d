// Stand-in for the engine's FleetStrength: a fleet's strength per kind of vessel.
using System;
using System.Collections.Generic;
using System.Text;
using Telmetra.StarDynasties.Engine.Text;

namespace Telmetra.StarDynasties.Engine.Simulation.Military
{
    /// <summary>
    /// One value per <see cref="Vessel"/>. Also used for damage: the damage done to each kind.
    /// </summary>
    public class FleetStrength
    {
        internal static readonly int NumVessels = Enum.GetValues(typeof(Vessel)).Length;

        /// <summary>How a new fleet's strength is shared out: half corvettes, then frigates, then cruisers.</summary>
        private static readonly float[] StandardMix = { 0.5f, 0.3f, 0.2f };

        /// <summary>The text for each vessel kind, in enum order.</summary>
        public static readonly IList<ITextElement> VesselElement = new List<ITextElement>
        {
            new SimpleTextElement("Corvettes", LazyText.Get("Fast, light ships.")),
            new SimpleTextElement("Frigates", LazyText.Get("The line ships of a fleet.")),
            new SimpleTextElement("Cruisers", LazyText.Get("Heavy ships with long guns.")),
        }.AsReadOnly();

        private readonly float[] Values = new float[NumVessels];

        public FleetStrength()
        {
        }

        /// <summary>A fleet of the given total strength in the standard mix of vessels.</summary>
        public FleetStrength(float total)
        {
            for (int i = 0; i < NumVessels; i++)
            {
                Values[i] = total * StandardMix[i];
            }
        }

        public FleetStrength(FleetStrength other)
        {
            Array.Copy(other.Values, Values, NumVessels);
        }

        public float this[Vessel vessel]
        {
            get => Values[(int)vessel];
            set => Values[(int)vessel] = value;
        }

        public float Total
        {
            get
            {
                float total = 0f;
                for (int i = 0; i < NumVessels; i++)
                {
                    total += Values[i];
                }

                return total;
            }
        }

        /// <summary>
        /// The non-zero values with their vessels ("1.2 Corvettes, 0.4 Cruisers"), or "0" when all are zero.
        /// </summary>
        public string AsNonDefaultText(bool withSign, int decimals)
        {
            string format = "n" + decimals;
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < NumVessels; i++)
            {
                if (Math.Round(Values[i], decimals) != 0)
                {
                    if (text.Length > 0)
                    {
                        text.Append(", ");
                    }

                    text.Append(withSign && Values[i] > 0 ? "+" : string.Empty).Append(Values[i].ToString(format)).Append(' ').Append(VesselElement[i].Text);
                }
            }

            return text.Length > 0 ? text.ToString() : 0f.ToString(format);
        }

        /// <summary>The total, with one decimal.</summary>
        public override string ToString()
        {
            return Total.ToString("n1");
        }
    }
}
