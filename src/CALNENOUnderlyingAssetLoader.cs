using System.Net;

namespace GarteTia
{
	/// <summary>
	/// Verwaltet die das Anfordern der Basiswerte vom Server.
	/// </summary>
	public class CALNENOUnderlyingAssetLoader
	{
		private readonly CALNENOUnderlyingAssetRequest _request;
		/// <summary>
		/// Records whether the second, Eurex block has been started, so the fallback happens only
		/// once per load.
		/// </summary>
		private bool _isEurexActive;

		internal CALNENOUnderlyingAssetLoader(CALNENOSessionInfo sessionInfo, IPEndPoint servEndPoint)
		{
			_request = new CALNENOUnderlyingAssetRequest(sessionInfo, servEndPoint);
		}

		/// <summary>
		/// Fordert die <see cref="CALNENOUnderlyingAsset">Basiswerte</see> vom Server an.
		/// </summary>
		/// <returns>Erfolgswert</returns>
		public bool BeginLoadUnderlyingAssets()
		{
			// Reset here so that every new load can fall back to the Eurex block again.
			_isEurexActive = false;
			return _request.BeginLoadUnderlyingAssets(CALNENOUnderlyingAssetTypes.Derivates);
		}

		/// <summary>
		/// Liefert den nächsten <see cref="CALNENOUnderlyingAsset">Basiswert</see>
		/// </summary>
		/// <param name="underlyingAsset">Basiswert</param>
		/// <returns>Erfolgswert</returns>
		public bool GetNext(out CALNENOUnderlyingAsset underlyingAsset)
		{
			underlyingAsset = _request.GetNextUnderlayingAsset();
			if (underlyingAsset == null)
			{
				// The used-up request must be closed before the same object is reopened for the
				// Eurex block.
				_request.Close(); // Wichtig die alte request weg...
				// Wenn noch nix Aktives gefunden -> Zweiter Block Eurex...
				if (!_isEurexActive)
					if (_request.BeginLoadUnderlyingAssets(CALNENOUnderlyingAssetTypes.Eurex))
					{
						underlyingAsset = _request.GetNextUnderlayingAsset();
						_isEurexActive = true;
					}
			}
			// Returns false only after both blocks are used up, or when the Eurex request cannot
			// be opened.
			return underlyingAsset != null;
		}
	}
}
