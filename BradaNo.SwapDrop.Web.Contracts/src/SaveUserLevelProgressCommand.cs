using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class SaveUserLevelProgressCommand : DtoBase { public int Id;public List<LevelData> LevelProgress; } }
