// Stands in for the Small Basic runtime library: its value type and callback, with only the
// members that the game calls.
using System;
using System.Globalization;

namespace Microsoft.SmallBasic.Library {
    public delegate void SmallBasicCallback();

    /// <summary>
    /// Text that reads as a number where it parses as one; unset, it is empty and reads as 0.
    /// </summary>
    public struct Primitive {
        private readonly string text;

        private Primitive(string text) {
            this.text = text;
        }
        internal decimal Number {
            get {
                decimal number;
                TryGetNumber(out number);
                return number;
            }
        }
        private bool TryGetNumber(out decimal number) {
            return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
        public override string ToString() {
            return text ?? "";
        }
        public static implicit operator Primitive(string text) {
            return new Primitive(text);
        }
        public static implicit operator Primitive(int number) {
            return new Primitive(number.ToString(CultureInfo.InvariantCulture));
        }
        public static implicit operator Primitive(decimal number) {
            return new Primitive(number.ToString(CultureInfo.InvariantCulture));
        }
        /// <summary>
        /// Always adds as numbers, so text that is not a number counts as 0; Small Basic joins such
        /// text instead, so "a" + "b" gives 0 here rather than "ab".
        /// </summary>
        public static Primitive operator +(Primitive left, Primitive right) {
            return left.Number + right.Number;
        }
        public static Primitive operator -(Primitive left, Primitive right) {
            return left.Number - right.Number;
        }
        public static Primitive operator *(Primitive left, Primitive right) {
            return left.Number * right.Number;
        }
        public static Primitive operator /(Primitive left, Primitive right) {
            return left.Number / right.Number;
        }
        public static Primitive operator ==(Primitive left, Primitive right) {
            return FromBoolean(AreEqual(left, right));
        }
        public static Primitive operator !=(Primitive left, Primitive right) {
            return FromBoolean(!AreEqual(left, right));
        }
        public static Primitive operator <(Primitive left, Primitive right) {
            return FromBoolean(left.Number < right.Number);
        }
        public static Primitive operator >(Primitive left, Primitive right) {
            return FromBoolean(left.Number > right.Number);
        }
        public static Primitive operator <=(Primitive left, Primitive right) {
            return FromBoolean(left.Number <= right.Number);
        }
        public static Primitive operator >=(Primitive left, Primitive right) {
            return FromBoolean(left.Number >= right.Number);
        }
        public static Primitive op_And(Primitive left, Primitive right) {
            return FromBoolean(ConvertToBoolean(left) && ConvertToBoolean(right));
        }
        public static Primitive op_Or(Primitive left, Primitive right) {
            return FromBoolean(ConvertToBoolean(left) || ConvertToBoolean(right));
        }
        public static bool ConvertToBoolean(Primitive primitive) {
            return string.Equals(primitive.text, "True", StringComparison.OrdinalIgnoreCase);
        }
        private static Primitive FromBoolean(bool value) {
            return value ? "True" : "False";
        }
        /// <summary>
        /// Numbers compare as numbers when both sides are numbers; anything else compares as text,
        /// ignoring case.
        /// </summary>
        private static bool AreEqual(Primitive left, Primitive right) {
            decimal leftNumber, rightNumber;
            if (left.TryGetNumber(out leftNumber) && right.TryGetNumber(out rightNumber)) {
                return leftNumber == rightNumber;
            }
            return string.Equals(left.ToString(), right.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
