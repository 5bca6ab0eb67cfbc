using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class SaveParseObjectIdCommand : DtoBase { public int UserId; public string ObjectId; } }
