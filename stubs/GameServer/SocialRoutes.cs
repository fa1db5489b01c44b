// The stand-in game server's social paths: friends' levels and stage scores.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        void AddSocialRoutes()
        {
            Route("/social/getFriendData", r =>
            {
                var friends = new JsonArray();
                foreach (JsonNode id in Parsed(r.Packet("friend_info")["facebook_ids"]).AsArray())
                {
                    Store.User u = Store.ByFacebook(Text(id));
                    if (u != null) friends.Add(new JsonObject { ["facebook_id"] = u.FacebookId, ["map_level"] = u.MapLevel.ToString() });
                }
                return Ok(("friend_packet", friends));
            });
        }
    }
}
