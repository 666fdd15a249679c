/*
 * Loads Atom cue sheets through a queue base with RowCount 16. Each sheet is added through
 * CriSoundLoader only when BindManager's binder can see its ACB file.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CriSheetQueue : UniBaseRowQueue<CriSheetQueue, CriSheetQueue.Request, CriSheetQueue.Response> {

	public class Request : BaseRequest {
		public string Name;
		public string acbPath;
		public string awbPath;
		public Request(string name, string acbPath, string awbPath, UnityAction<CriSheetQueue.Response> callback) {
			this.Name = name;
			this.acbPath = acbPath;
			this.awbPath = awbPath;
			this.Callback = callback;
		}
	}

	public class Response : BaseResponse {
		public CriAtomCueSheet sheet;
	}

	void Awake() {
		RowCount = 16;
	}

	public override IEnumerator ProcessRequest(CriSheetQueue.Request request, CriSheetQueue.Response response) {
		// A cancelled request finishes with no sheet and no error set.
		if (request.Cancelled) {
			yield break;
		}

		// 例) ack/awb/nums_m_255_stoic.acb 255 は sheetid
		if (Singleton<BindManager>.Instance.Binder.GetFileSize(request.acbPath) < 0) {
			// A negative size from the binder means the ACB is not bound, so an empty
			// CriAtomCueSheet is returned and flagged as an error.
			response.sheet = new CriAtomCueSheet();
			response.IsError = true;
			yield break;
		}

		response.sheet = Singleton<CriSoundLoader>.Instance.AddCueSheet(request.Name, request.acbPath, request.awbPath);
	}
}
