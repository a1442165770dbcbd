/*
 * Caches the number of mechanical units reported by a Jogging object and owns a RapidDataBrowser
 * that Dispose releases. The count is read lazily, on the first NrOfMechUnits access, and kept for
 * the object's lifetime. Exceptions in each member are passed to ExceptionHelp, split by
 * GeneralException versus other exceptions.
 */
namespace DRAVEVIO.Robotics.Dcl.Motion {
	using System;
	using DRAVEVIO.Robotics.Dcl;
	using DRAVEVIO.Robotics.Dcl.Rapid;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Runtime;
	using DRAVEVIO.Robotics.Tps.TpsExecute;
	using DRAVEVIO.Robotics.Controllers.Configuration;
	using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;

	internal class TpsCoordMechUnits : IDisposable {
		/// <summary>
		/// A value of -1 means the count has not been read yet, and any value of 0 or more is the
		/// cached count. An empty mech-unit array therefore caches 0, and GetMechUnits is not
		/// called again.
		/// </summary>
		private int _nrOfMechUnits = -1;
		private Jogging _dclJogging;
		private RapidDataBrowser _rapidDataBrowser;

		public TpsCoordMechUnits(Jogging dclJogging)
		{
			try {
				_dclJogging = dclJogging;
				_rapidDataBrowser = new RapidDataBrowser();
			} catch (DRAVEVIO.Robotics.GeneralException ge) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsCoordMechUnits", ge);
			} catch (System.Exception e) {
				ExceptionHelp.GenerateException(this, "TpsCoordMechUnits", e);
			}
		} // TpsCoordMechUnits

		public int NrOfMechUnits {
			get {
				try {
					if (_nrOfMechUnits < 0) _nrOfMechUnits = _dclJogging.GetMechUnits().Length;
					return _nrOfMechUnits;
				} catch (DRAVEVIO.Robotics.GeneralException ge) {
					DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "get NrOfMechUnits", ge);
					// The bare throw rethrows the original exception if the helper returns, so the
					// getter never ends without a value.
					throw;
				} catch (System.Exception e) {
					ExceptionHelp.GenerateException(this, "get NrOfMechUnits", e);
					throw;
				}
			}
		} // NrOfMechUnits

		#region IDisposable Members

		public void Dispose() {
			try {
				if (_rapidDataBrowser != null) {
					_rapidDataBrowser.Dispose();
					// Clearing the field makes a second Dispose call skip the browser instead of
					// disposing it again.
					_rapidDataBrowser = null;
				}
			} catch (DRAVEVIO.Robotics.GeneralException ge) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "Dispose", ge);
			} catch (System.Exception e) {
				ExceptionHelp.GenerateException(this, "Dispose", e);
			}
		} // Dispose

		#endregion
	}
}
