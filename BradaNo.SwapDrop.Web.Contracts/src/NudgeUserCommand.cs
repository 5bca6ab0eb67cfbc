using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class NudgeUserCommand : DtoBase { public int fromUserId;public string fromName;public int tableId; } }
