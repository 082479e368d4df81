/*
 * Checks how ids, routes and fields print and compare, both when Value is set and when it is left
 * at its default.
 */
using ThunderboltUwdProxy;
using Xunit;

namespace FwUpdate.Tests
{
    public class DataStructuresTests
    {
        [Fact]
        public void TextRulesOfIdsRoutesAndFields()
        {
            var id = new UniqueId { Value = new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x05 } };
            var route = new RouteString { Value = new byte[] { 0, 1, 3 } };
            var field = new TbtApiField<uint> { Value = 7 };

            // The id prints as two groups of four bytes in hex split by a colon, and the route
            // prints as its bytes in decimal joined by dots.
            Assert.Equal("00112233:44556605", id.ToString());
            Assert.Equal("0.1.3", route.ToString());
            Assert.Equal("7", field.ToString());
            Assert.True(route.Equals(new RouteString { Value = new byte[] { 0, 1, 3 } }));
            // A trailing 0 byte makes two routes unequal, a default route equals neither way, and
            // a default value of each type prints "Invalid".
            Assert.False(route.Equals(new RouteString { Value = new byte[] { 0, 1, 3, 0 } }));
            Assert.False(new RouteString().Equals(route));
            Assert.False(route.Equals(new RouteString()));
            Assert.Equal("Invalid", new UniqueId().ToString());
            Assert.Equal("Invalid", new RouteString().ToString());
            Assert.Equal("Invalid", new TbtApiField<uint>().ToString());
        }
    }
}
