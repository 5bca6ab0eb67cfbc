// Stand-in for Prime31's plug-in error type (P31Error) and HTTP verbs, used by the Facebook sign-in stand-in.
namespace Prime31
{
	public enum HTTPVerb { GET, POST, PUT, DELETE }

	public class P31Error
	{
		public string message;
		public string domain;
		public int code;

		public P31Error(string message, string domain, int code)
		{
			this.message = message;
			this.domain = domain;
			this.code = code;
		}

		public override string ToString()
		{
			return string.Format("P31Error: {0} (domain: {1}, code: {2})", message, domain, code);
		}
	}
}
