using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class UpdateTablesCommand : DtoBase {public int UserId;public List<int> ExpiredTables;} }
