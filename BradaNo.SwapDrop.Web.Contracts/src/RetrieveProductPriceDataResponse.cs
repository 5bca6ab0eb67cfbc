using System;using System.Collections.Generic;using System.Linq;using System.Text;using BradaNo.SwapDrop.Web.Contracts.Responses;
namespace BradaNo.SwapDrop.Web.Contracts { public class RetrieveProductPriceDataResponse : DtoBase { public List<ProductPriceDataResponse> Products; } }
