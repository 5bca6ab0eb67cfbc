using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class RetrieveLeaderboardCommand : DtoBase { public int startIndex;public int pageSize;public bool  justFriends;public List<string> facebookFriendIds; } }
