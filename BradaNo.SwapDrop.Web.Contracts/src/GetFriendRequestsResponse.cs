using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class GetFriendRequestsResponse : DtoBase { public List<FriendRequestData> sent = new List<FriendRequestData>(); public List<FriendRequestData> received = new List<FriendRequestData>(); } }
