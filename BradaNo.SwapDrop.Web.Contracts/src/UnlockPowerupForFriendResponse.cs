using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class UnlockPowerupForFriendResponse : DtoBase { public bool wasSuccessful; } }
