/*
 * Checks StringEnum's mapping between enum members and their StringValue texts, and checks that
 * SerializableDictionary survives a round trip through XmlSerializer but rejects a duplicate key
 * when read.
 */
using System.IO;
using System.Xml.Serialization;
using Xunit;

namespace Automation.Common.Tests
{
    public class SerializationTests
    {
        private enum Colours
        {
            [StringValue("ff0000")] Red,
            [StringValue("00ff00")] Green
        }

        [Fact]
        public void EnumValuesMapToTheirStrings()
        {
            Assert.Equal("00ff00", StringEnum.GetStringValue(Colours.Green));
            // Lookup by string returns the matching member; a string that no member carries
            // returns null.
            Assert.Equal(Colours.Red, StringEnum.GetEnumByStringvalue("ff0000", typeof(Colours)));
            Assert.Null(StringEnum.GetEnumByStringvalue("0000ff", typeof(Colours)));
        }

        [Fact]
        public void DictionaryKeepsEveryPairThroughXmlSerializer()
        {
            // The ampersand in the value has to be escaped when written and restored when read.
            var dictionary = new SerializableDictionary<int, string> { { 1, "one" }, { 2, "two & more" } };
            var serializer = new XmlSerializer(typeof(SerializableDictionary<int, string>));
            var writer = new StringWriter();

            serializer.Serialize(writer, dictionary);
            var read = (SerializableDictionary<int, string>)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Equal(dictionary, read);

            // Rewriting the second key as 1 gives the XML two entries with the same key.
            string duplicateKey = writer.ToString().Replace("<int>2</int>", "<int>1</int>");
            // XmlSerializer.Deserialize reports errors raised while reading as
            // InvalidOperationException, so the duplicate key surfaces as that type.
            Assert.Throws<System.InvalidOperationException>(() => serializer.Deserialize(new StringReader(duplicateKey)));
        }
    }
}
