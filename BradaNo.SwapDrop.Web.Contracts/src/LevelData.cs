using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { [Serializable] public class LevelData { public int Stars;public int Score;public string Powerups = "None"; } }
