using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class JoinRandomGameCommand : DtoBase { public int userId;public string name; } }
