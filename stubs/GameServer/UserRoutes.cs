// The stand-in game server's user paths: guest and Facebook login, items, achievements, stage records and levels.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        void AddUserRoutes()
        {
            Route("/user/guestLogin", r =>
            {
                JsonObject info = r.Packet("login_info");
                string device = Text(info["device_id"]);
                Store.User u = Store.Users.FirstOrDefault(x => x.FacebookId == null && x.DeviceId == device) ?? Store.NewUser();
                u.DeviceId = device;
                u.Coins = Int(info["coins"]);
                u.Gems = Int(info["gems"]);
                u.MapLevel = Math.Max(u.MapLevel, Int(info["user_map_level"]));
                return Ok(("user_packet", new JsonObject
                {
                    ["user_id"] = u.UserId,
                    ["support_id"] = u.SupportId,
                    ["user_items"] = u.Items?.DeepClone(),
                    ["user_achievements"] = u.Achievements?.DeepClone(),
                }));
            });

            Route("/user/facebookLogin", r =>
            {
                JsonObject info = r.Packet("login_info");
                string fb = Text(info["facebook_id"]);
                Store.User u = Store.ByFacebook(fb) ?? Store.NewUser();
                u.FacebookId = fb;
                u.Name = Text(info["facebook_name"]);
                u.Picture = Text(info["facebook_pic"]);
                u.DeviceId = Text(info["device_id"]);
                u.MapLevel = Math.Max(u.MapLevel, Int(info["map_level"]));
                var map = new JsonArray();
                foreach (JsonNode theme in u.Themes.Values) map.Add(theme.DeepClone());
                return Ok(("user_packet", new JsonObject
                {
                    ["user_id"] = u.UserId,
                    ["support_id"] = u.SupportId,
                    ["map_level"] = u.MapLevel.ToString(),
                    ["user_items"] = u.Items?.DeepClone(),
                    ["items"] = u.FacebookItems?.DeepClone(),
                    ["user_achievements"] = u.Achievements?.DeepClone(),
                    ["achievements"] = u.FacebookAchievements?.DeepClone(),
                    ["map_data"] = map,
                }));
            });

            Route("/user/saveUserItems", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ById(Text(info["user_id"]));
                if (u == null) return Status(1, "no_user");
                u.Coins = Int(info["user_coins"]);
                u.Items = Parsed(info["user_items"]);
                return Ok();
            });
            Route("/user/saveUserFacebookItems", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ByFacebook(Text(info["facebook_id"]));
                if (u == null) return Status(1, "no_user");
                u.FacebookCoins = Int(info["coins"]);
                u.FacebookItems = Parsed(info["items"]);
                return Ok();
            });
            Route("/user/loadUserItems", r =>
            {
                Store.User u = Store.ByFacebook(Text(r.Packet("user_info")["facebook_id"]));
                if (u?.FacebookItems == null) return Status(1, "no_items");
                return Ok(("coins", u.FacebookCoins.ToString()), ("items", u.FacebookItems.DeepClone()));
            });
            Route("/user/saveUserAchievements", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ById(Text(info["user_id"]));
                if (u == null) return Status(1, "no_user");
                u.Coins = Int(info["user_coins"]);
                u.Achievements = Parsed(info["user_achievements"]);
                return Ok();
            });
            Route("/user/saveUserFacebookAchievements", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ByFacebook(Text(info["facebook_id"]));
                if (u == null) return Status(1, "no_user");
                u.FacebookCoins = Int(info["coins"]);
                u.FacebookAchievements = Parsed(info["achievements"]);
                return Ok();
            });
            Route("/user/loadUserAchievements", r =>
            {
                Store.User u = Store.ByFacebook(Text(r.Packet("user_info")["facebook_id"]));
                if (u?.FacebookAchievements == null) return Status(1, "no_achievements");
                return Ok(("achievements", u.FacebookAchievements.DeepClone()));
            });

            Route("/user/saveUserMapLevel", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ByFacebook(Text(info["facebook_id"]));
                if (u == null) return Status(1, "no_user");
                u.MapLevel = Math.Max(u.MapLevel, Int(info["map_level"]));
                return Ok();
            });
            Route("/user/saveUserGuestMapLevel", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ById(Text(info["user_id"]));
                if (u == null) return Status(1, "no_user");
                u.MapLevel = Math.Max(u.MapLevel, Int(info["map_level"]));
                return Ok();
            });
            Route("/user/saveUserMapLevelData", r =>
            {
                Store.LevelLog.Add(r.Packet("user_info"));
                return Ok();
            });

            Route("/stage/syncStageData", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ByFacebook(Text(info["facebook_id"]));
                if (u == null) return Status(1, "no_user");
                foreach (JsonNode theme in Parsed(info["theme_data"])?.AsArray() ?? new JsonArray())
                    u.Themes[Int(theme["theme_id"])] = Parsed(theme["map_data"]);
                return Ok();
            });
            Route("/stage/saveStageData", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.User u = Store.ByFacebook(Text(info["facebook_id"]));
                if (u == null) return Status(1, "no_user");
                u.Themes[Int(info["theme_id"])] = Parsed(info["map_data"]);
                return Ok();
            });

            Route("/Match/user/sync_user_data", r =>
            {
                JsonObject user = r.Packet("user_packet");
                Store.User u = Store.ById(Text(user["user_id"])) ?? Store.NewUser();
                u.DeviceId ??= Text(user["device_id"]);
                foreach (var stage in r.Packet("stage_packet")) u.SyncedStages[stage.Key] = stage.Value?.DeepClone();
                return Ok(("user_packet", new JsonObject { ["user_id"] = u.UserId, ["stage"] = u.SyncedStages.DeepClone() }));
            });
        }
    }
}
