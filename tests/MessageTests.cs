/*
 * Checks that a Message survives Serialize and Deserialize together with its action and
 * parameters, that it ends in a terminating byte, and that Deserialize returns null for bytes that
 * hold no message.
 */
using System;
using System.Linq;
using Automation.Common.Communication;
using Xunit;

namespace Automation.Common.Tests
{
    public class MessageTests
    {
        [Fact]
        public void MessageSurvivesTheTripWithItsEndByte()
        {
            // The script value contains characters that XML has to escape, so the round trip tests
            // the escaping.
            var parameters = new SerializableDictionary<string, string> { { "line", "12" }, { "script", "a<b>&c" } };
            byte[] bytes = new Message(Message.Actions.PlaySingleLineRequest, parameters).Serialize();
            // Serialize ends the bytes with the value 2, which Deserialize treats as the end of
            // the message.
            Assert.Equal((byte)2, bytes.Last());

            // A receive buffer padded with zeros after the end byte.
            Message received = new Message().Deserialize(bytes.Concat(new byte[16]).ToArray());

            Assert.Equal(Message.Actions.PlaySingleLineRequest, received.ActionName);
            Assert.Equal(parameters, received.Parameters);
        }

        [Fact]
        public void BytesThatAreNoMessageGiveNull()
        {
            // A short array that ends in the end byte but is not a message yields null. So does an
            // all-zero buffer that has no end byte.
            Assert.Null(new Message().Deserialize(new byte[] { 60, 97, 62, 2 }));
            Assert.Null(new Message().Deserialize(new byte[8]));
        }
    }
}
