// The stand-in game server's social paths: friends' levels and stage scores, mailboxes, hearts, gifts, coupons and
// the purchase log.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        static readonly string[] CouponItems = { "HEART", "HEARTTIME", "COIN", "ITEM1", "ITEM2", "ITEM3", "ITEM4", "ITEM5" };

        IEnumerable<string> Ids(JsonNode list) => (Parsed(list)?.AsArray() ?? new JsonArray()).Select(Text);

        JsonArray MailList(string owner, string kind) => new JsonArray(Store.Mails.Where(m => m.Owner == owner && m.Kind == kind)
            .Select(m =>
            {
                Store.User sender = Store.ByFacebook(m.SenderId);
                return (JsonNode)new JsonObject
                {
                    ["id"] = m.Id, ["sender_id"] = m.SenderId, ["description"] = m.Description, ["item_type"] = m.ItemType,
                    ["quantity"] = m.Quantity.ToString(), ["facebook_name"] = sender?.Name ?? "", ["facebook_pic"] = sender?.Picture ?? "",
                };
            }).ToArray());

        JsonObject Accept(Request r, string ownerField)
        {
            JsonObject info = r.Packet("user_info");
            string owner = Text(info[ownerField]), id = Text(info["id"]);
            int removed = Store.Mails.RemoveAll(m => m.Id == id && m.Owner == owner);
            return removed > 0 ? Ok() : Status(1, "no_mail");
        }

        /// <summary>The code's rewards go to the mailbox as one mail each; a code works once.</summary>
        JsonObject Redeem(Request r, string ownerField, string kind)
        {
            JsonObject info = r.Packet("user_info");
            string owner = Text(info[ownerField]);
            Store.Coupon coupon = Store.Coupons.FirstOrDefault(c => c.Code == Text(info["code"]));
            if (coupon == null) return Status(1, "no_exist_code");
            if (coupon.UsedBy != null) return Status(2, "exist_code");
            coupon.UsedBy = owner;
            foreach (var (item, quantity) in coupon.Rewards)
                Store.Send(owner, kind, "coupon", "Coupon " + coupon.Name, item, quantity);
            return Ok();
        }

        /// <summary>One heart mail of this kind from the sender to each friend named; the friends are answered back.</summary>
        JsonObject HeartsToFriends(Request r, string kind, string description)
        {
            JsonObject info = r.Packet("user_info");
            string me = Text(info["facebook_id"]);
            var friends = new JsonArray();
            foreach (string id in Ids(info["friend_ids"]))
            {
                Store.Send(id, kind, me, description, "HEART", 1);
                friends.Add(id);
            }
            return Ok(("friend_packet", friends));
        }

        void AddSocialRoutes()
        {
            Route("/social/getFriendData", r =>
            {
                var friends = new JsonArray();
                foreach (string id in Ids(r.Packet("friend_info")["facebook_ids"]))
                {
                    Store.User u = Store.ByFacebook(id);
                    if (u != null) friends.Add(new JsonObject { ["facebook_id"] = u.FacebookId, ["map_level"] = u.MapLevel.ToString() });
                }
                return Ok(("friend_packet", friends));
            });

            Route("/stage/getStageData", r =>
            {
                JsonObject info = r.Packet("user_info");
                int stage = Int(info["stage_num"]) - 1;
                var scores = new List<(string id, int score)>();
                foreach (string id in Ids(info["friend_ids"]).Distinct())
                {
                    Store.User u = Store.ByFacebook(id);
                    if (u == null || !u.Themes.TryGetValue(stage / 30, out JsonNode theme)) continue;
                    JsonArray stages = theme.AsArray();
                    if (stage % 30 < stages.Count && Int(stages[stage % 30][1]) > 0) scores.Add((id, Int(stages[stage % 30][1])));
                }
                return Ok(("friends_data", new JsonArray(scores.OrderByDescending(s => s.score)
                    .Select(s => (JsonNode)new JsonObject { ["facebook_id"] = s.id, ["score"] = s.score }).ToArray())));
            });

            Route("/social/getMailCountGuest", r =>
                Store.Mails.Any(m => m.Owner == Text(r.Packet("user_info")["user_id"])) ? Ok() : Status(1, "no_mail"));
            Route("/social/getMailCountFacebook", r =>
                Store.Mails.Any(m => m.Owner == Text(r.Packet("user_info")["facebook_id"])) ? Ok() : Status(1, "no_mail"));
            Route("/social/getMailGuestListData", r => Ok(("mail_packet", MailList(Text(r.Packet("user_info")["user_id"]), "guest"))));
            Route("/social/getMailFacebookListData", r => Ok(("mail_packet", MailList(Text(r.Packet("user_info")["facebook_id"]), "facebook"))));
            Route("/social/getFriendGiftListData", r => Ok(("mail_packet", MailList(Text(r.Packet("user_info")["facebook_id"]), "gift"))));
            Route("/social/getMailListData", r => Ok(("mail_packet", MailList(Text(r.Packet("user_info")["facebook_id"]), "ask"))));
            Route("/social/getGiftListData", r => Ok(("mail_packet", MailList(Text(r.Packet("user_info")["facebook_id"]), "heart"))));
            Route("/social/acceptGuestMail", r => Accept(r, "user_id"));
            Route("/social/acceptFacebookMail", r => Accept(r, "facebook_id"));
            Route("/social/acceptFriendGiftMail", r => Accept(r, "facebook_id"));

            Route("/social/askHeartToFriends", r => HeartsToFriends(r, "ask", "asks you for a heart"));
            Route("/social/sendHeartToFriends", r => HeartsToFriends(r, "heart", "sent you a heart"));
            Route("/social/acceptMailAsk", r =>
            {
                JsonObject info = r.Packet("user_info");
                string me = Text(info["facebook_id"]);
                foreach (string id in Ids(info["friend_ids"]))
                {
                    Store.Mails.RemoveAll(m => m.Owner == me && m.Kind == "ask" && m.SenderId == id);
                    Store.Send(id, "heart", me, "sent you a heart", "HEART", 1);
                }
                return Ok();
            });
            Route("/social/acceptMailSend", r =>
            {
                JsonObject info = r.Packet("user_info");
                string me = Text(info["facebook_id"]);
                foreach (string id in Ids(info["friend_ids"]))
                    Store.Mails.RemoveAll(m => m.Owner == me && m.Kind == "heart" && m.SenderId == id);
                return Ok();
            });
            Route("/social/sendGiftToFriends", r =>
            {
                JsonObject info = r.Packet("user_info");
                Store.Send(Text(info["friend_id"]), "gift", Text(info["facebook_id"]), Text(info["descript"]), Text(info["item_type"]), Int(info["quantity"]));
                return Ok();
            });

            Route("/social/insertCouponCode", r =>
            {
                JsonObject info = r.Packet("coupon_info");
                var codes = new JsonArray();
                var random = new Random();
                for (int n = 0; n < Int(info["count"]); n++)
                {
                    var coupon = new Store.Coupon { Name = Text(info["coupon_id"]) };
                    do coupon.Code = Text(info["prefix"]) + new string(Enumerable.Range(0, 8).Select(_ => "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[random.Next(32)]).ToArray());
                    while (Store.Coupons.Any(c => c.Code == coupon.Code));
                    for (int i = 0; i < CouponItems.Length; i++)
                    {
                        string q = Text(info["item" + (i + 1)]);
                        if (int.TryParse(q, out int quantity) && quantity > 0) coupon.Rewards.Add((CouponItems[i], quantity));
                    }
                    Store.Coupons.Add(coupon);
                    codes.Add(coupon.Code);
                }
                Log("[Server] coupon codes: " + string.Join(", ", codes.Select(c => c.ToString())));
                return Ok(("coupon_codes", codes));
            });
            Route("/social/getEventCouponGuest", r => Redeem(r, "user_id", "guest"));
            Route("/social/getEventCouponFacebook", r => Redeem(r, "facebook_id", "facebook"));

            Route("/purchase/setPayLog", r =>
            {
                Store.PayLogs.Add(r.Encrypted("purchase_packet"));
                return Ok();
            });
        }
    }
}
