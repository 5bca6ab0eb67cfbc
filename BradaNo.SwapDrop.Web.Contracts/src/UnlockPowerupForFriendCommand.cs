using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class UnlockPowerupForFriendCommand : DtoBase { public string name;public int fromUserId;public string toUserFacebookId; } }
