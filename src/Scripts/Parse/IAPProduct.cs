/*
 * Wraps a list of IAPProduct entries under its result field.
 */
using System.Collections.Generic;

namespace QuaroNor.Parse {
	public class IAPProductResponse{
		public List<IAPProduct> result;
	}
}
