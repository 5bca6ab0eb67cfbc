using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class UpdateTablesResponse : DtoBase {public List<PokerTableResponse> PokerTables;public GetUnreadMessageCountResponse Results;} }
