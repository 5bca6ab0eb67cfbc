using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class GetTableHistoryResponse : DtoBase { public List<TableHistoryData> TableHistory; public class TableHistoryData { public int TableId; public int Age; public int Tier; public string Name; public int Place; public int Score; } } }
