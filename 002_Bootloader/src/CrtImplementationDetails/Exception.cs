/*
 * Defines two serializable exception types for reporting that a C++ module failed to load. The
 * base type only forwards its constructors to Exception and adds a fixed message constant for a
 * nested failure. The derived type carries a second, nested exception beside the inner one and
 * prints both in marked sections from ToString. It saves and restores that nested exception under
 * the "NestedException" key, so GetObjectData and the serialization constructor must keep using
 * the same key.
 */
using System;
using System.Globalization;
using System.Security;
using System.Runtime.Serialization;

namespace CrtImplementationDetails
{
	[Serializable()]
	class ModuleLoadException : Exception
	{
		public const String Nested =
			"A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected
		ModuleLoadException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context) { }

		public
		ModuleLoadException(String message, Exception innerException)
			: base(message, innerException) { }

		public
		ModuleLoadException(String message)
			: base(message) { }
	}
	//
	[Serializable()]
	class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		public Exception NestedException { get { return m_nestedException; } set { m_nestedException = value; } }

		public override String ToString()
		{

			String innerExceptionString =
				(InnerException == null ? String.Empty : InnerException.ToString());

			const String formatString =
				"\n"
				+ "{0}: {1}\n"
				+ "--- Start of primary exception ---\n"
				+ "{2}\n"
				+ "--- End of primary exception ---\n"
				+ "\n"
				+ "--- Start of nested exception ---\n"
				+ "{3}\n"
				+ "--- End of nested exception ---\n"
				;

			string nestedExceptionString =
				(NestedException == null ? String.Empty : NestedException.ToString());

			// A null Message, inner or nested exception becomes an empty string, so the format
			// always gets four arguments; with no nested exception, that section prints an empty
			// line between its markers.
			return String.Format(CultureInfo.CurrentCulture,
								 formatString,
								 GetType(),
								 (Message == null ? String.Empty : Message),
								 innerExceptionString,
								 nestedExceptionString);
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The serialization constructor reads this same key, so renaming one without the other
			// loses the nested exception when the object is deserialized.
			info.AddValue("NestedException", NestedException, typeof(System.Exception));
		}

		protected
		ModuleLoadExceptionHandlerException(
			SerializationInfo info,
			StreamingContext context)
			: base(info, context)
		{
			NestedException =
				(Exception)info.GetValue("NestedException", typeof(System.Exception));
		}

		public
		ModuleLoadExceptionHandlerException(String message,
							 Exception innerException,
							 Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		/// <summary>
		/// Backing field for NestedException; it may be null.
		/// </summary>
		private Exception m_nestedException;
	}
}
