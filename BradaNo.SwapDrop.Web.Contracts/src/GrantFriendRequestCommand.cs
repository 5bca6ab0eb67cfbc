using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class GrantFriendRequestCommand : DtoBase { public string name;public int fromUserId;public int requestId; } }
