// Stand-in game server: the level editor's maps, kept as they were sent (the map text stays the editor's encoding).
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        void AddMapRoutes()
        {
            Route("/map/save_map_data", r =>
            {
                JsonObject info = r.Packet("map_info");
                var map = new Store.Map { Id = Store.Maps.Count + 1, Name = Text(info["map_name"]), Data = Text(info["json_data"]) };
                Store.Maps.Add(map);
                return Ok(("map_id", map.Id.ToString()));
            });
            Route("/map/load_map_data", r => Ok(("map_datas",
                new JsonArray(Store.Maps.Select(m => (JsonNode)new JsonObject { ["map_id"] = m.Id.ToString(), ["map_name"] = m.Name }).ToArray()))));
            Route("/map/select_map_data", r =>
            {
                Store.Map map = Store.Maps.FirstOrDefault(m => m.Id.ToString() == r.Field("map_info"));
                return map == null ? Status(1, "no such map")
                    : Ok(("map_data", new JsonObject { ["map_id"] = map.Id.ToString(), ["map_name"] = map.Name, ["json_data"] = map.Data }));
            });
        }
    }
}
