using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class FriendRequestCommand : DtoBase { public string name;public int fromUserId;public List<string> toFacebookIds;public FriendRequestData.RequestTypes requestType;public int itemId; } }
