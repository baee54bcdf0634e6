/*
 * Keeps two monthly XML logs, one of CPU usage and one of actions, each held as an XmlDocument and
 * written back to disk after every change. The parameterless constructor loads only the usage log
 * and the int constructor loads only the action log, so an instance should call only the members
 * that work on the document its constructor loaded. The insert methods append a Message element
 * under the root Log and then save the whole document. The delete and hold methods prune Message
 * elements from the action log, and GetData and GetActionData expose a selected node as a
 * DataView.
 */
namespace CpuUsageAPI {
	using System;
	using System.IO;
	using System.Xml;
	using System.Data;
	
	public class XmlControl {
		/// <summary>
		/// Usage-log document, loaded only by the parameterless constructor. Under the int
		/// constructor it stays empty, so SelectSingleNode("Log") on it returns null.
		/// </summary>
		protected XmlDocument objXmlDoc	=	new XmlDocument();
		/// <summary>
		/// Action-log document, loaded only by the int constructor.
		/// </summary>
		protected XmlDocument	ActionXmlDoc	=	new XmlDocument();
		protected string strXmlFile;
		protected string ActionXmlFile;

		/// <summary>
		/// The file name uses the year and an unpadded month, so July gives
		/// AppPoolLog-&lt;year&gt;-7.xml, and a new file starts each month. The LogFiles folder
		/// under the current directory is not created here; if it is missing, CreateText throws and
		/// the exception reaches the caller.
		/// </summary>
		public XmlControl() {    //  此构造方法为日志内容文件Xml
			// 查看目录下是否存在XML文件
			string tempXmlPath = Directory.GetCurrentDirectory().ToString() + "\\LogFiles\\AppPoolLog-" + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + ".xml";

			try {
				// A new file is seeded with an empty Log root, so Load succeeds and the insert
				// methods can find "Log".
				if (!File.Exists(tempXmlPath)) {
					StreamWriter strWriter = File.CreateText(tempXmlPath);
					try {
						// 写入初始文本，包含必需元素
						strWriter.WriteLine("<?xml version='1.0' encoding='gb2312'?>\r");
						strWriter.WriteLine("<?xml-stylesheet type='text/xsl' href='AppPoolLog.xsl'?>\r");
						strWriter.WriteLine("<Log>\r");
						strWriter.WriteLine("</Log>\r");
						strWriter.Close();
					}
					finally {
						if (strWriter != null) strWriter.Dispose();
					}
				}
				objXmlDoc.Load(tempXmlPath);
			}
			catch (Exception ex) {
				throw ex;
			}
			// Assigned only after a successful load; Save writes to this path.
			strXmlFile = tempXmlPath;
		}

		/// <summary>
		/// The value of n is never read; it only selects this overload. This file sits directly in
		/// the current directory rather than in LogFiles.
		/// </summary>
		public XmlControl(int n) {    //  此构造方法为日志操作文件Xml

			// 查看目录下是否存在XML文件
			string tempXmlPath = Directory.GetCurrentDirectory().ToString() + "\\ActionLog-" + DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString() + ".xml";

			try {
				if (!File.Exists(tempXmlPath)) {
					StreamWriter strWriter = File.CreateText(tempXmlPath);
					try {
						// 写入初始文本，包含必需元素
						strWriter.WriteLine("<?xml version='1.0' encoding='gb2312'?>\r");
						strWriter.WriteLine("<?xml-stylesheet type='text/xsl' href='ActionLog.xsl'?>\r");
						strWriter.WriteLine("<Log>\r");
						strWriter.WriteLine("</Log>\r");
						strWriter.Close();
					}
					finally {
						if (strWriter != null) strWriter.Dispose();
					}
				}
				ActionXmlDoc.Load(tempXmlPath);
			}
			catch (Exception ex) {
				throw ex;
			}
			ActionXmlFile = tempXmlPath;
		}

		public DataView GetData(string XmlPathNode) {
			DataSet XmlDataSet = new DataSet();
			// SelectSingleNode returns the first match for the XPath and null when nothing
			// matches, which makes OuterXml throw. The node's XML is copied into a new DataSet, so
			// later edits to the view do not reach the document.
			StringReader TheReader	=	new StringReader(objXmlDoc.SelectSingleNode(XmlPathNode).OuterXml);
			XmlDataSet.ReadXml(TheReader);
			// Returns the first table that DataSet inference builds from that XML.
			return XmlDataSet.Tables[0].DefaultView;
		}

		public DataView GetActionData(string XmlPathNode) {
			DataSet XmlDataSet = new DataSet();
			// Same as GetData, but on the action log.
			StringReader TheReader	=	new StringReader(ActionXmlDoc.SelectSingleNode(XmlPathNode).OuterXml);
			XmlDataSet.ReadXml(TheReader);
			return XmlDataSet.Tables[0].DefaultView;
		}

		/* 插入日志内容 */
		public void InsertAppPoolLog(string PoolName, string CpuUsage, string Text) {
			// 创建其它内容
			XmlNode	root	=	objXmlDoc.SelectSingleNode("Log");

			XmlElement newMsg	=	objXmlDoc.CreateElement("Message");
			// Date and Time use the current culture's short formats. HoldActionLog compares Date
			// as text, so the culture must be the same when entries are written and when they are
			// compared.
			newMsg.SetAttribute("Date", DateTime.Now.ToShortDateString());
			newMsg.SetAttribute("Time", DateTime.Now.ToShortTimeString());
			newMsg.SetAttribute("DateTime", DateTime.Now.ToString());	//解决显示顺序问题 DateTime
			newMsg.SetAttribute("SessionID", GetSessionID());
			root.AppendChild(newMsg);

			XmlElement newAppPoolName	=	objXmlDoc.CreateElement("AppPoolName");
			newMsg.AppendChild(newAppPoolName);
			XmlElement PoolNameChild	=	objXmlDoc.CreateElement("PoolName");
			PoolNameChild.SetAttribute("FriendlyName", PoolName);
			newAppPoolName.AppendChild(PoolNameChild);

			XmlElement Usage	=	objXmlDoc.CreateElement("CpuUsage");
			newMsg.AppendChild(Usage);
			XmlElement UsageChild	=	objXmlDoc.CreateElement("Usage");
			UsageChild.SetAttribute("FriendlyName", CpuUsage);
			Usage.AppendChild(UsageChild);

			XmlElement newText	=	objXmlDoc.CreateElement("Text");
			// Default style used when no TextStyle is given.
			newText.SetAttribute("Style", "font-family:Verdana ; font-weight:bold; color:#800080; ");
			newText.InnerText	=	Text;
			newMsg.AppendChild(newText);

			// Writes the entire document after each insert.
			Save();
		}

		/* 插入日志内容，指定文字的风格 */
		public void InsertAppPoolLog(string PoolName, string CpuUsage, string Text, string TextStyle) {
			// 创建其它内容
			XmlNode	root	=	objXmlDoc.SelectSingleNode("Log");

			XmlElement newMsg	=	objXmlDoc.CreateElement("Message");
			newMsg.SetAttribute("Date", DateTime.Now.ToShortDateString());
			newMsg.SetAttribute("Time", DateTime.Now.ToShortTimeString());
			newMsg.SetAttribute("DateTime", DateTime.Now.ToString());	//解决显示顺序问题 DateTime
			newMsg.SetAttribute("SessionID", GetSessionID());
			root.AppendChild(newMsg);

			XmlElement newAppPoolName	=	objXmlDoc.CreateElement("AppPoolName");
			newMsg.AppendChild(newAppPoolName);
			XmlElement PoolNameChild	=	objXmlDoc.CreateElement("PoolName");
			PoolNameChild.SetAttribute("FriendlyName", PoolName);
			newAppPoolName.AppendChild(PoolNameChild);

			XmlElement Usage	=	objXmlDoc.CreateElement("CpuUsage");
			newMsg.AppendChild(Usage);
			XmlElement UsageChild	=	objXmlDoc.CreateElement("Usage");
			UsageChild.SetAttribute("FriendlyName", CpuUsage);
			Usage.AppendChild(UsageChild);

			XmlElement newText	=	objXmlDoc.CreateElement("Text");
			// The caller's style string is stored as given.
			newText.SetAttribute("Style", TextStyle);
			newText.InnerText	=	Text;
			newMsg.AppendChild(newText);

			Save();
		}

		/* 插入操作内容 */
		public void InsertActionPoolLog(string PoolName, string CpuUsage, string Text) {
			// 创建其它内容
			XmlNode	root	=	ActionXmlDoc.SelectSingleNode("Log");

			XmlElement newMsg	=	ActionXmlDoc.CreateElement("Message");
			newMsg.SetAttribute("Date", DateTime.Now.ToShortDateString());
			newMsg.SetAttribute("Time", DateTime.Now.ToShortTimeString());
			newMsg.SetAttribute("DateTime", DateTime.Now.ToString());	//解决显示顺序问题 DateTime
			newMsg.SetAttribute("SessionID", GetSessionID());
			newMsg.SetAttribute("ThePoolName", PoolName);		//这个属性用于 HoldActionLog()函数的判断，不能删除
			root.AppendChild(newMsg);

			XmlElement newAppPoolName	=	ActionXmlDoc.CreateElement("AppPoolName");
			newMsg.AppendChild(newAppPoolName);
			XmlElement PoolNameChild	=	ActionXmlDoc.CreateElement("PoolName");
			PoolNameChild.SetAttribute("FriendlyName", PoolName);
			newAppPoolName.AppendChild(PoolNameChild);

			XmlElement Usage	=	ActionXmlDoc.CreateElement("CpuUsage");
			newMsg.AppendChild(Usage);
			XmlElement UsageChild	=	ActionXmlDoc.CreateElement("Usage");
			UsageChild.SetAttribute("FriendlyName", CpuUsage);
			Usage.AppendChild(UsageChild);

			XmlElement newText	=	ActionXmlDoc.CreateElement("Text");
			newText.SetAttribute("Style", "font-family:Verdana ; font-weight:bold; color:#800080; ");
			newText.InnerText	=	Text;
			newMsg.AppendChild(newText);

			ActionSave();
		}

		/* 插入操作内容，指定文本风格 */
		public void InsertActionPoolLog(string PoolName, string CpuUsage, string Text, string TextStyle) {
			// 创建其它内容
			XmlNode	root	=	ActionXmlDoc.SelectSingleNode("Log");

			XmlElement newMsg	=	ActionXmlDoc.CreateElement("Message");
			newMsg.SetAttribute("Date", DateTime.Now.ToShortDateString());
			newMsg.SetAttribute("Time", DateTime.Now.ToShortTimeString());
			newMsg.SetAttribute("DateTime", DateTime.Now.ToString());	//解决显示顺序问题 DateTime
			newMsg.SetAttribute("SessionID", GetSessionID());
			newMsg.SetAttribute("ThePoolName", PoolName);		//这个属性用于 HoldActionLog()函数的判断，不能删除
			root.AppendChild(newMsg);

			XmlElement newAppPoolName	=	ActionXmlDoc.CreateElement("AppPoolName");
			newMsg.AppendChild(newAppPoolName);
			XmlElement PoolNameChild	=	ActionXmlDoc.CreateElement("PoolName");
			PoolNameChild.SetAttribute("FriendlyName", PoolName);
			newAppPoolName.AppendChild(PoolNameChild);

			XmlElement Usage	=	ActionXmlDoc.CreateElement("CpuUsage");
			newMsg.AppendChild(Usage);
			XmlElement UsageChild	=	ActionXmlDoc.CreateElement("Usage");
			UsageChild.SetAttribute("FriendlyName", CpuUsage);
			Usage.AppendChild(UsageChild);

			XmlElement newText	=	ActionXmlDoc.CreateElement("Text");
			newText.SetAttribute("Style", TextStyle);
			newText.InnerText	=	Text;
			newMsg.AppendChild(newText);

			ActionSave();
		}

		/* 删除所选消息 */
		public void DeleteActionLog(string Node) {
			// Node is an XPath, and its parent path is taken by cutting at the last '/':
			// "Log/Message[3]" gives "Log". A path with no '/' makes LastIndexOf return -1, and
			// Substring throws.
			string				PathNode	=	Node.Substring(0, Node.LastIndexOf("/"));
			// RemoveChild throws unless the selected node is a direct child of the node at
			// PathNode.
			ActionXmlDoc.SelectSingleNode(PathNode).RemoveChild(ActionXmlDoc.SelectSingleNode(Node));
			ActionSave();
		}

		/// <summary>
		/// Removes every Message dated HoldDate whose ThePoolName differs from HoldPoolName.
		/// Entries for that pool and entries from other days are kept.
		/// </summary>
		public void HoldActionLog(string HoldPoolName, DateTime HoldDate) {
			XmlNodeList	TheChildNodeList	=	ActionXmlDoc.SelectSingleNode("Log").ChildNodes;
			int TheLoopCount				=	0;
			// ChildNodes is live, so a removal shifts the next node into the current index. For
			// [A,B,C] with B removed at index 1, index 1 then holds C, which is why the counter
			// advances only when a node is kept.
			while (TheLoopCount < TheChildNodeList.Count) {
				// Every child of Log must carry both attributes; entries written by the insert
				// methods do.
				if (TheChildNodeList[TheLoopCount].Attributes["ThePoolName"].Value.ToString() != HoldPoolName
				    &&
				    TheChildNodeList[TheLoopCount].Attributes["Date"].Value.ToString() == HoldDate.ToShortDateString()) {
					ActionXmlDoc.SelectSingleNode("Log").RemoveChild(TheChildNodeList[TheLoopCount]);
				}
				else {
					TheLoopCount++;
				}
			}
			ActionSave();
		}

		public void DeleteAllElement() {	//删除当前所有项
			XmlNodeList TheChildNodeList	=	ActionXmlDoc.SelectSingleNode("Log").ChildNodes;
			// Walks backward so each removal leaves the indexes still to visit unchanged.
			for (int i = TheChildNodeList.Count - 1; i >= 0; i--) {
				ActionXmlDoc.SelectSingleNode("Log").RemoveChild(TheChildNodeList[i]);
			}
			ActionSave();
		}
		private string GetSessionID() {
			int TheDay	=	DateTime.Now.Day;
			// Odd days give "1" and even days give "2". Day 31 and the next month's day 1 both
			// give "1".
			return (TheDay % 2 == 1) ? "1" : "2";
		}
		
		public void Save() {
			try {
				// Overwrites the whole file. Any exception is discarded, including the one raised
				// when strXmlFile is null, so the in-memory document can hold entries the file
				// lacks.
				objXmlDoc.Save(strXmlFile);
			}
			catch {
			}
		}
		
		public void ActionSave() {
			try {
				// Same as Save, for the action log and its path.
				ActionXmlDoc.Save(ActionXmlFile);
			}
			catch {
			}
		}
	}
}
