using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class NotificationResponse : DtoBase { public string Text; public DateTime Date;public bool Read; } }
