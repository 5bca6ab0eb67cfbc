using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class SaveTableUserCommand : DtoBase { public string Name;public int UserId;public int TableId;public int HighScore;public string PowerupsUsed;public string Version; } }
