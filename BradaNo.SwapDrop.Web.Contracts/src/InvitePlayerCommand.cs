using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class InvitePlayerCommand : DtoBase { public string name;public int tableId;public List<string> FacebookUserIds; } }
