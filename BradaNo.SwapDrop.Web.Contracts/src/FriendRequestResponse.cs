using System;using System.Collections.Generic;using System.Linq;using System.Text;
namespace BradaNo.SwapDrop.Web.Contracts { public class FriendRequestResponse : DtoBase { public enum Status { Successful, NoUser, EmptyFriendList, TooSoon, OpenRequest, DatabaseException };public Status overallStatus; public List<Status> individualStatus;public List<FriendRequestData> requests; } }
