using System;
namespace MatrixLibrary
{
	/// <summary> Summary description for MatrixLibraryException. </summary>
	class MatrixLibraryExceptions : System.ApplicationException
	{
		/// <summary>
		/// These classes have no access modifier, so they are internal to the matrix library
		/// assembly. This one takes the caller's message, while the others use fixed text.
		/// </summary>
		public MatrixLibraryExceptions(string message) : base(message) {}
	}

	/// <summary> Summary description for MatrixNullException. </summary>
	class MatrixNullException : System.ApplicationException
	{
		public MatrixNullException() : base("Matrix can not be null") {}
	}

	/// <summary> Summary description for MatrixDimensionException. </summary>
	class MatrixDimensionException : System.ApplicationException
	{
		public MatrixDimensionException() : base("Dimension of the two matrices incompatible") {}
	}

	/// <summary> Summary description for MatrixNotSquare. </summary>
	class MatrixNotSquare : System.ApplicationException
	{
		public MatrixNotSquare() : base("Matrix must be square") {}
	}

	/// <summary> Summary description for MatrixDeterminentZero. </summary>
	class MatrixDeterminentZero : System.ApplicationException
	{
		public MatrixDeterminentZero() : base("Determinant of matrix equals zero, inverse can't be found") {}
	}

	/// <summary> Summary description for VectorDimensionException. </summary>
	class VectorDimensionException : System.ApplicationException
	{
		/// <summary>
		/// This is raised for vectors that are not a three-row, single-column matrix.
		/// </summary>
		public VectorDimensionException() : base("Dimension of matrix must be [3 , 1]") {}
	}

	/// <summary> Summary description for MatrixSingularException. </summary>
	class MatrixSingularException : System.ApplicationException
	{
		public MatrixSingularException() : base("Matrix is singular") {}
	}
}
