/*
 * Checks that CyvivikMap matches keys by string value rather than by reference, accepts a null key
 * like any other, and that removing one key leaves the rest.
 */
using Jalranix.CyvivikUtils;
using Xunit;

public class UtilsTests
{
    [Fact]
    public void MapReplacesAKeyStoresANullKeyAndRemoves()
    {
        var map = new CyvivikMap();
        map.add("item", 1);
        map.add(new string(new[] { 'i', 't', 'e', 'm' }), 2);
        map.add(null, 3);

        Assert.Equal(2, (int)map.getValue("item"));
        Assert.True(map.find(null));
        Assert.Equal(3, (int)map.getValue(null));

        map.remove("item");
        Assert.False(map.find("item"));
        Assert.True(map.find(null));
    }
}
