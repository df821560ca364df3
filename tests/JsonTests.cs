// The lobby list reply, read the way GameAccessManagerConnector reads it: Jboy's reader, with the
// properties it doesn't know (a nested object, an array, a number) and a name that isn't a string skipped
// through JsonReaderWriterExtensions.SkipObject, so the reader stays in step for the next lobby and the rest of the reply.
using System.Collections.Generic;
using Jboy;
using Xunit;

public class JsonTests
{
    [Fact]
    public void LobbyReplyReadsThroughClg()
    {
        const string reply = "{\"lobbies\":[{\"name\":\"Main\",\"extra\":{\"a\":[1,2,{\"b\":null}]},\"lobbyUrl\":\"http://127.0.0.1:8080/\"},"
            + "{\"name\":5,\"lobbyUrl\":\"http://127.0.0.1:8081/\",\"weight\":2.5}],\"motd\":\"hi\"}";
        var lobbies = new List<string[]>();
        JsonReader reader = new JsonReader(reply);
        reader.ReadObjectStart();
        Assert.Equal("lobbies", reader.ReadPropertyName());
        reader.ReadArrayStart();
        while (reader.TryReadObjectStart())
        {
            string name = null, url = null, property;
            while (reader.TryReadPropertyName(out property))
            {
                switch (property)
                {
                default: JsonReaderWriterExtensions.SkipObject(reader, null); break;
                case "lobbyUrl": if (!reader.TryReadString(out url)) JsonReaderWriterExtensions.SkipObject(reader, null); break;
                case "name": if (!reader.TryReadString(out name)) JsonReaderWriterExtensions.SkipObject(reader, null); break;
                }
            }
            reader.TryReadObjectEnd();
            lobbies.Add(new[] { name, url });
        }
        reader.TryReadArrayEnd();
        Assert.Equal("motd", reader.ReadPropertyName());
        Assert.Equal(new[] { "Main", "http://127.0.0.1:8080/" }, lobbies[0]);
        Assert.Equal(new string[] { null, "http://127.0.0.1:8081/" }, lobbies[1]);
        Assert.Equal(2, lobbies.Count);
    }
}
