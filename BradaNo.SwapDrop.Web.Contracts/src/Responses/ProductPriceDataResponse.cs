using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts.Responses { public class ProductPriceDataResponse { public string Code;public decimal PriceInUSD; } }
