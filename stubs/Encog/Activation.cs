// Stand-in for Encog (Encog.Engine.Network.Activation): the activation functions of a layer, applied in place.
using System;

namespace Encog.Engine.Network.Activation
{
	public partial interface IActivationFunction
	{
		void ActivationFunction(double[] d, int start, int size);
	}

	public partial class ActivationSigmoid : IActivationFunction
	{
		public void ActivationFunction(double[] d, int start, int size)
		{
			for (int i = start; i < start + size; i++)
				d[i] = 1.0 / (1.0 + Math.Exp(-d[i]));
		}
	}

	public partial class ActivationLinear : IActivationFunction
	{
		public void ActivationFunction(double[] d, int start, int size)
		{
		}
	}
}
