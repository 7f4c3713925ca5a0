using System;

namespace MatrixLibrary
{
    /// <summary>
    /// A dense matrix of doubles, indexed [row, column], with the products and inverse the chart
    /// uses for its pixel/metre transforms.
    /// </summary>
    public class Matrix
    {
        private double[,] m_Data;

        public Matrix() : this(1, 1) { }

        public Matrix(int rows, int cols)
        {
            m_Data = new double[rows, cols];
        }

        public Matrix(double[,] data)
        {
            if (data == null) throw new MatrixNullException();
            m_Data = (double[,])data.Clone();
        }

        public int NoRows { get { return m_Data.GetLength(0); } }
        public int NoCols { get { return m_Data.GetLength(1); } }

        public double this[int row, int col]
        {
            get { return m_Data[row, col]; }
            set { m_Data[row, col] = value; }
        }

        public static double[,] Identity(int n)
        {
            double[,] r = new double[n, n];
            for (int i = 0; i < n; i++) r[i, i] = 1.0;
            return r;
        }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            if (a == null || b == null) throw new MatrixNullException();
            if (a.NoCols != b.NoRows) throw new MatrixDimensionException();
            Matrix r = new Matrix(a.NoRows, b.NoCols);
            for (int i = 0; i < a.NoRows; i++)
                for (int j = 0; j < b.NoCols; j++)
                    for (int k = 0; k < a.NoCols; k++)
                        r[i, j] += a[i, k] * b[k, j];
            return r;
        }

        /// <summary>Gauss-Jordan inversion with partial pivoting.</summary>
        public static Matrix Inverse(Matrix m)
        {
            if (m == null) throw new MatrixNullException();
            int n = m.NoRows;
            if (n != m.NoCols) throw new MatrixNotSquare();
            double[,] a = (double[,])m.m_Data.Clone();
            double[,] inv = Identity(n);
            for (int c = 0; c < n; c++)
            {
                int p = c;
                for (int r = c + 1; r < n; r++)
                    if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                if (Math.Abs(a[p, c]) < 1e-12) throw new MatrixDeterminentZero();
                for (int k = 0; k < n; k++)
                {
                    double t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
                    t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
                }
                double d = a[c, c];
                for (int k = 0; k < n; k++) { a[c, k] /= d; inv[c, k] /= d; }
                for (int r = 0; r < n; r++)
                {
                    if (r == c || a[r, c] == 0) continue;
                    double f = a[r, c];
                    for (int k = 0; k < n; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
                }
            }
            return new Matrix(inv);
        }
    }
}
