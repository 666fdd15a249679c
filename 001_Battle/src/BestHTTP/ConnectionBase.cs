/*
 * Declares the internal callback type that receives a recycled ConnectionBase.
 */
using BestHTTP.Forms;
using BestHTTP.Logger;
using BestHTTP.Statistics;
using UnityEngine;

namespace BestHTTP
{
	internal delegate void HTTPConnectionRecycledDelegate(ConnectionBase conn);
}
