using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class SaveUserResponse : DtoBase { public bool Success; public bool UpgradeNecessary;public long SyncNumber;public long LeaderboardRank; } }
