using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class DtoBase { public static IEnumerable<Type> GetKnownTypes() { return typeof(DtoBase).Assembly.GetTypes().Where(type => typeof(DtoBase).IsAssignableFrom(type)).Select(type => type); } } }
