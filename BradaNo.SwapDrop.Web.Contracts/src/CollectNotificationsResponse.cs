using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class CollectNotificationsResponse : DtoBase { public List<NotificationResponse> notifications = new List<NotificationResponse>(); } }
