/*
 * Runs the patcher screen against a local HTTP listener that answers every request with 204, and
 * checks that the screen ends ready to play with the up-to-date status. A background task serves
 * the requests and records the last path asked. The loader's CDN address is pointed at the
 * listener before the screen is built. Every public field of UIPatcher is then filled with a
 * generated child object. Closing the listener in finally stops the serving loop.
 */
using System.Net;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PatcherTests
{
    [Fact]
    public void AnUpdateServerAnswering204LeavesThePatcherScreenUpToDate()
    {
        Assert.NotNull(TestGame.Folder);
        ClientLoader loader = ClientLoader.Instance;

        // The update server: every check answered "no update" (204).
        string address = "http://127.0.0.1:" + TestGame.FreePort();
        var server = new HttpListener();
        server.Prefixes.Add(address + "/");
        server.Start();
        string asked = null;
        System.Threading.Tasks.Task.Run(() =>
        {
            while (server.IsListening)
            {
                HttpListenerContext context;
                try { context = server.GetContext(); } catch (HttpListenerException) { return; }
                // Only the newest request's path is kept; the assertion below compares it with the
                // expected update path.
                asked = context.Request.Url.AbsolutePath;
                context.Response.StatusCode = 204;
                context.Response.Close();
            }
        });

        try
        {
            // What the patcher scene brings: the screen's object with its labels, bar, buttons and popup;
            // the CDN address is the update server's.
            string cdn = loader.clientParameters.gameCdnAddress;
            loader.clientParameters.gameCdnAddress = address;
            loader.clientParameters.gameCdnUrlSigningPassPhrase = null;

            var screen = new GameObject("PatcherScreen");
            screen.SetActive(false);
            screen.AddComponent<Patcher>();
            UIPatcher ui = screen.AddComponent<UIPatcher>();
            // Each public instance field gets a child named after it: a GameObject field takes the
            // child itself, any other field a component of the field's type added to that child.
            foreach (FieldInfo field in typeof(UIPatcher).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                var part = new GameObject(field.Name);
                part.transform.parent = screen.transform;
                field.SetValue(ui, field.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(field.FieldType));
            }
            ui.InteractionPopup.SetActive(false);
            screen.SetActive(true);

            // The test fails if the play button is not enabled within 15 seconds.
            Assert.True(EngineHost.RunUntil(() => ui.PlayButton.isEnabled, 15));
            Assert.Equal("/update/" + loader.GetBuildRevision() + "/platform/" + loader.GetPatchingPlatform(), asked);
            Assert.Equal("Version up to date. Press PLAY to start", ui.StatusDetailsLabel.text);
            Assert.False(ui.PatchNote.activeSelf);   // no patch, so no patch-notes link to click
            Assert.False(ui.InteractionPopup.activeSelf);
            loader.clientParameters.gameCdnAddress = cdn;
            Object.Destroy(screen);
        }
        finally
        {
            server.Close();
        }
    }
}
