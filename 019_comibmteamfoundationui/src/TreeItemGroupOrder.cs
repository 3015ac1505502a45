using System;

namespace com.ibm.team.foundation.ui
{
    /// <summary>
    /// The group order of a tree item, given as a number or as text. Numbers compare as numbers,
    /// anything else as text; as text it is the number's digits, so it can lead a sort key.
    /// </summary>
    public struct TreeItemGroupOrder : IComparable<TreeItemGroupOrder>
    {
        private readonly string text;

        private TreeItemGroupOrder(string text)
        {
            this.text = text;
        }

        public static implicit operator TreeItemGroupOrder(int order)
        {
            return new TreeItemGroupOrder(order.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static implicit operator TreeItemGroupOrder(string order)
        {
            return new TreeItemGroupOrder(order);
        }

        public int CompareTo(TreeItemGroupOrder other)
        {
            long a, b;
            if (long.TryParse(text ?? "0", out a) && long.TryParse(other.text ?? "0", out b))
            {
                return a.CompareTo(b);
            }
            return String.CompareOrdinal(text ?? "0", other.text ?? "0");
        }

        public override string ToString()
        {
            return text ?? "0";
        }
    }
}
