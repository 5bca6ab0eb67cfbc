using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class GetUnreadMessageCountResponse : DtoBase { public int NumTotal;public List<string> UnreadMessages; } }
