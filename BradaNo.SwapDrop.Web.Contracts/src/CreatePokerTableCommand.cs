using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class CreatePokerTableCommand : DtoBase { public List<string> FacebookUserIds;public string Name;public int CreatorUserId;public string CreatorName; } }
