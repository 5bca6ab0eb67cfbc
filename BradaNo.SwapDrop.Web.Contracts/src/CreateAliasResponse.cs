using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts {  public class CreateAliasResponse : DtoBase { public string Alias;public bool WasAccepted;public string RejectReason; } }
