using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CryptoTests
{
	[Fact]
	public void jumblerTwiceWithTheSameKeyGivesTheTextBack()
	{
		string text = "{\"game\":\"x\",\"n\":12.5,\"s\":\"\\u00e9\"}";
		string jumbled = Crypto.jumbler_v1(text, "key 123");
		Assert.NotEqual(text, jumbled);
		Assert.Equal(text, Crypto.jumbler_v1(jumbled, "key 123"));
	}
}
