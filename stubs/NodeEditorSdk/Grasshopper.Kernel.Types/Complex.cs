// Stand-in for the node editor SDK's complex number: plain complex arithmetic and functions.
using System;

namespace Grasshopper.Kernel.Types
{
  public struct Complex
  {
    public Complex(double real, double imaginary)
    {
      Real = real;
      Imaginary = imaginary;
    }

    public double Real { get; set; }
    public double Imaginary { get; set; }

    public static Complex Zero => new Complex(0, 0);
    public static Complex NaN => new Complex(double.NaN, double.NaN);

    public bool IsValid => !double.IsNaN(Real) && !double.IsNaN(Imaginary) && !double.IsInfinity(Real) && !double.IsInfinity(Imaginary);
    public double Modulus() => Math.Sqrt(Real * Real + Imaginary * Imaginary);
    public double Argument => Math.Atan2(Imaginary, Real);
    public Complex Conjugate => new Complex(Real, -Imaginary);

    static Complex FromPolar(double r, double a) => new Complex(r * Math.Cos(a), r * Math.Sin(a));

    public static Complex operator *(Complex a, double b) => new Complex(a.Real * b, a.Imaginary * b);
    public static Complex operator /(Complex a, double b) => new Complex(a.Real / b, a.Imaginary / b);

    public static Complex operator +(Complex a, Complex b) => new Complex(a.Real + b.Real, a.Imaginary + b.Imaginary);
    public static Complex operator -(Complex a, Complex b) => new Complex(a.Real - b.Real, a.Imaginary - b.Imaginary);
    public static Complex operator -(Complex a) => new Complex(-a.Real, -a.Imaginary);
    public static Complex operator *(Complex a, Complex b) => new Complex(a.Real * b.Real - a.Imaginary * b.Imaginary, a.Real * b.Imaginary + a.Imaginary * b.Real);
    public static Complex operator /(Complex a, Complex b)
    {
      double d = b.Real * b.Real + b.Imaginary * b.Imaginary;
      return new Complex((a.Real * b.Real + a.Imaginary * b.Imaginary) / d, (a.Imaginary * b.Real - a.Real * b.Imaginary) / d);
    }
    public static bool operator ==(Complex a, Complex b) => a.Real == b.Real && a.Imaginary == b.Imaginary;
    public static bool operator !=(Complex a, Complex b) => !(a == b);
    public override bool Equals(object obj) => obj is Complex c && c == this;
    public override int GetHashCode() => Real.GetHashCode() ^ (Imaginary.GetHashCode() * 397);

    public Complex Square() => this * this;
    public Complex SquareRoot() => FromPolar(Math.Sqrt(Modulus()), Argument / 2);
    public Complex Exponential() => FromPolar(Math.Exp(Real), Imaginary);
    public Complex Log() => new Complex(Math.Log(Modulus()), Argument);
    public Complex Log10() => Log() / Math.Log(10);
    public Complex Power(Complex exponent)
    {
      if (Real == 0 && Imaginary == 0)
        return exponent.Real == 0 && exponent.Imaginary == 0 ? new Complex(1, 0) : Zero;
      return (exponent * Log()).Exponential();
    }
    public Complex Sin() => new Complex(Math.Sin(Real) * Math.Cosh(Imaginary), Math.Cos(Real) * Math.Sinh(Imaginary));
    public Complex Cos() => new Complex(Math.Cos(Real) * Math.Cosh(Imaginary), -Math.Sin(Real) * Math.Sinh(Imaginary));
    public Complex Tan() => Sin() / Cos();
    public Complex Secant() => new Complex(1, 0) / Cos();
    public Complex Cosecant() => new Complex(1, 0) / Sin();
    public Complex CoTan() => Cos() / Sin();
    static readonly Complex I = new Complex(0, 1);
    static readonly Complex One = new Complex(1, 0);
    public Complex ASin() => -I * (I * this + (One - this * this).SquareRoot()).Log();
    public Complex ACos() => -I * (this + I * (One - this * this).SquareRoot()).Log();
    public Complex ATan() => (I / new Complex(2, 0)) * ((I + this) / (I - this)).Log();

    public override string ToString()
    {
      if (Imaginary == 0) return Real.ToString();
      if (Real == 0) return Imaginary.ToString() + "i";
      return Imaginary < 0 ? $"{Real}-{-Imaginary}i" : $"{Real}+{Imaginary}i";
    }
  }
}
