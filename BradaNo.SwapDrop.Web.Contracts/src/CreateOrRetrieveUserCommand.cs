using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class CreateOrRetrieveUserCommand : DtoBase { public string FacebookId;public string Version; } }
