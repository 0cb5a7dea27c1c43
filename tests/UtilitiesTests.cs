using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace DalsaBex.Tests
{
    public class UtilitiesTests
    {
        enum Colour { Red, Green, Blue }

        [Fact]
        public void SafeDictionaryValueGivesDefaultForNullMissingAndOtherType()
        {
            IDictionary<string, object> state = new Dictionary<string, object> { { "v", System.Windows.Visibility.Visible }, { "n", 3 } };
            Assert.Equal(System.Windows.Visibility.Visible, state.SafeDictionaryValue<string, object, System.Windows.Visibility>("v"));
            Assert.Null(state.SafeDictionaryValue<string, object, string>("n"));
            Assert.Null(state.SafeDictionaryValue<string, object, int?>("missing"));
            Assert.Equal(3, state.SafeDictionaryValue<string, object, int?>("n"));
            Assert.Null(((Dictionary<string, string>)null).SafeDictionaryValue("k"));
            Assert.Equal("b", new Dictionary<string, string> { { "a", "b" } }.SafeDictionaryValue("a"));
        }

        [Fact]
        public void EnumParseIgnoresCaseAndGivesDefaultForEmpty()
        {
            Assert.Equal(Colour.Blue, "blue".EnumParse<Colour>(true));
            Assert.Equal(Colour.Red, Utilities.EnumParse<Colour>(null, true));
            Assert.Equal(Colour.Red, "".EnumParse<Colour>(true));
            Assert.Throws<ArgumentException>(() => "blue".EnumParse<Colour>(false));
            Assert.Equal(new object[] { Colour.Red, Colour.Green, Colour.Blue }, Utilities.GetEnumValues(typeof(Colour)).ToArray());
        }

        [Fact]
        public void SafeRaiseBuildsTheArgumentsAndSkipsNullHandlers()
        {
            EventHandler<ParameterEventArgs<string>> one = null;
            EventHandler<DualParameterEventArgs<string, bool>> two = null;
            EventHandler<TripleParameterEventArgs<string, string, string>> three = null;
            EventHandler plain = null;
            one.SafeRaise(this, "x");
            two.SafeRaise(this, "x", true);
            three.SafeRaise(this, "x", "y", "z");
            plain.SafeRaise(this, EventArgs.Empty);

            var seen = new List<string>();
            one += (s, e) => seen.Add(e.Parameter1);
            two += (s, e) => seen.Add(e.Parameter1 + e.Parameter2);
            three += (s, e) => seen.Add(e.Parameter1 + e.Parameter2 + e.Parameter3);
            plain += (s, e) => seen.Add(s == this ? "plain" : "?");
            one.SafeRaise(this, "a");
            Utilities.SafeRaise<ParameterEventArgs<string>>(one, this, "b");
            Utilities.SafeRaise(two, this, "c", false);
            two.SafeRaise(this, (DualParameterEventArgs<string, bool>)new object[] { "d", true });
            three.SafeRaise(this, "e", "f", "g");
            Utilities.SafeRaise(plain, this, EventArgs.Empty);
            Assert.Equal(new[] { "a", "b", "cFalse", "dTrue", "efg", "plain" }, seen);
        }
    }
}
