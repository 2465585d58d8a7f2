/*
 * Lets a user pick devices from a home, room and device tree, query their time-stamped readings
 * from a DynamoDB table using Cognito credentials, show them in a grid, delete them, and write
 * them out as CSV files. MainWindowInit builds the tree from the location list and indexes each
 * device node by MAC address in _treeItemDictionary, so later callbacks on other threads can find
 * that node. Checking boxes fills _checkboxLst, and starting a download snapshots it into
 * _checkboxLstBackup. BatchDataDownload then starts one task per device, and each task pages
 * through the query and hands its rows to _dataManager on the UI thread. InvokeDownloadProgressBar
 * counts the finished devices and, after the last one, shows that device's data and writes CSV
 * files for every device in the snapshot.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Amazon.DynamoDBv2.DataModel;
using System.Windows.Media.Imaging;
using Amazon.DynamoDBv2;
using Amazon.Runtime.CredentialManagement;
using Amazon.DynamoDBv2.Model;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls.Primitives;
using System.Web.Script.Serialization;
using System.Linq;
using System.Globalization;
using System.Threading;
using System.Windows.Interop;
using Condition = Amazon.DynamoDBv2.Model.Condition;

namespace AwsDynamoDBQueryApp
{
	/// <summary>
	/// MainWindow.xaml에 대한 상호 작용 논리
	/// </summary>

	public partial class MainWindow : Window
	{
		/// <summary>
		/// Both constructors set this field, so it always refers to the most recently constructed
		/// window. The static StopQuery reaches the instance through it.
		/// </summary>
		public static MainWindow Manager;

		/// <summary>
		/// Builds the controls, fills the tree through MainWindowInit and then creates the shared
		/// client. dynamoDBClient is static, so each construction replaces the client for every
		/// window. If creation throws, the error only goes to the console and the field keeps its
		/// old value. On the first failure that value is null, and every query method then returns
		/// at its null check.
		/// </summary>
		public MainWindow(List<DeviceLocation> deviceList)
		{
			Manager = this;
			InitializeComponent();
			MainWindowInit(deviceList);

			try
			{
				// Reading Credentials here creates the Cognito credentials on first use, so they
				// exist before any query runs.
				dynamoDBClient = new AmazonDynamoDBClient(Credentials, _DynamoRegion);

			}
			catch (AmazonDynamoDBException e) { Console.WriteLine(e.Message); }
			catch (AmazonServiceException e) { Console.WriteLine(e.Message); }
			catch (Exception e) { Console.WriteLine(e.Message); }

		}

		/// <summary>
		/// This constructor builds no tree. It only makes sure a save folder is configured and
		/// creates the shared client in the same way as the other constructor.
		/// </summary>
		public MainWindow()
		{
			Manager = this;
			InitializeComponent();

			// A stored path shorter than three characters, such as "C:", is treated as unset. It
			// is replaced with the application base directory and saved, so the CSV writers always
			// have a root folder.
			if(Properties.Settings.Default.DownLoadFolderPath.Length < 3)
			{
				Properties.Settings.Default.DownLoadFolderPath = AppDomain.CurrentDomain.BaseDirectory;
				Properties.Settings.Default.Save();
			}
			SavePathLabel.Content = "Save Path : " + Properties.Settings.Default.DownLoadFolderPath;

			try
			{
				dynamoDBClient = new AmazonDynamoDBClient(Credentials, _DynamoRegion);

			}
			catch (AmazonDynamoDBException e) { Console.WriteLine(e.Message); }
			catch (AmazonServiceException e) { Console.WriteLine(e.Message); }
			catch (Exception e) { Console.WriteLine(e.Message); }
		}

		private void Init()
		{
			AutoDateCheckBox.IsChecked = true;
		}

		/// <summary>
		/// Resets all per-session state before the tree is rebuilt, so the method can run again
		/// with a new device list. The caller must not pass the list object that is already held,
		/// because the Clear above would empty that list before it is reassigned. _deviceLists and
		/// _treeItemDictionary must be cleared before MakeTreeView runs. MakeTreeView appends to
		/// existing room lists and existing MAC entries, so uncleared entries would keep nodes from
		/// the previous tree.
		/// </summary>
		public void MainWindowInit(List<DeviceLocation> deviceList)
		{
			AutoDateCheckBox.IsChecked = true;
			DeviceDataList.Clear();
			_deviceLocationList.Clear();
			_deviceLocationList = deviceList;
			_deviceLists.Clear();
			_selectedDevice = null;
			_currentDownloadDeviceName = "";
			_currentDownloadDeviceFilName = "";
			_currentselectedFileName = "";
			_dataManager.Init();
			_checkboxLst.Clear();
			_checkboxLstBackup.Clear();
			_treeItemDictionary.Clear();
			_downloadCount = 0;
			_currentDownloadCount = 0;
			dataGrid.Items.Clear();
			DownloadProgressBar.Value = 0.0;
			DownloadProgreeBarTextBlock.Text = "0/0";
			DeviceListTreeView.Items.Clear();
			m_QueryIng = false;
			MakeTreeView();
		}

		// 사용자 폴더 및 트리 구성

		public List<DeviceDBUnit> DeviceDataList = new List<DeviceDBUnit>();
		// DateTime at the UTC
		DateTime utc19700101 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>
		/// Homes with their devices, as passed to MainWindowInit; MakeTreeView reads it to build
		/// the tree.
		/// </summary>
		private List<DeviceLocation> _deviceLocationList = new List<DeviceLocation>(); //device list db에서 받은 location구조
		/// <summary>
		/// Devices grouped by room id across all homes, so a room id is a key at most once for the
		/// whole tree.
		/// </summary>
		private Dictionary<string, List<Device>> _deviceLists = new Dictionary<string, List<Device>>(); //roomid기준으로 device들 정렬

		/// <summary>
		/// Set when a device node is selected and reset to null when a home or room node is
		/// selected.
		/// </summary>
		private Device _selectedDevice; // 디바이스 리스트에서 선택된 디바이스
		private string _currentDownloadDeviceName = ""; // 다운로드하는 디바이스 name
		private string _currentDownloadDeviceFilName = ""; // 다운로드하는 디바이스 파일이름
		/// <summary>
		/// The "home-room-device" text of the selected device, written as the Device line in
		/// SaveToCSV.
		/// </summary>
		private string _currentselectedFileName = "";

		public string _currentMaddress;

		public string MacAddressList { get; set; }

		/// <summary>
		/// Cache of downloaded rows keyed by MAC. Query completion fills it through CloneData. Tree
		/// selection, download completion and both batch CSV writers read it.
		/// </summary>
		private DownLoadDataManager _dataManager = new DownLoadDataManager();
		/// <summary>
		/// Devices whose tree boxes are checked, in the order they were checked.
		/// TreeCheckBox_Checked adds to it and TreeCheckBox_Unchecked removes from it.
		/// </summary>
		private List<Device> _checkboxLst = new List<Device>();
		/// <summary>
		/// Snapshot of _checkboxLst taken when a download starts. A finished download unchecks its
		/// device, which removes that device from _checkboxLst. The snapshot is therefore what
		/// InvokeDownloadProgressBar and AfterDownloadDataBatchSave use, and the latter clears it.
		/// </summary>
		private List<Device> _checkboxLstBackup = new List<Device>();
		/// <summary>
		/// Maps a MAC address to its device tree node. If two devices share a MAC, the node built
		/// last is kept.
		/// </summary>
		private Dictionary<string, TreeViewItem> _treeItemDictionary = new Dictionary<string, TreeViewItem>();

		private DateTime _downloaded_StartDate;
		private DateTime _downloaded_EndDate;

		/// <summary>
		/// Number of devices expected in the current download. Only code running on the UI thread
		/// through the Dispatcher changes it while tasks run.
		/// </summary>
		private int _downloadCount = 0;
		/// <summary>
		/// Devices finished so far. When it equals _downloadCount, the completion work in
		/// InvokeDownloadProgressBar runs.
		/// </summary>
		private int _currentDownloadCount = 0;

		#region DynamoReadOnly

		/// <summary>
		/// Identity pool from which the Credentials property creates CognitoAWSCredentials.
		/// </summary>
		private const string IdentityPoolId = "YOUR_IDENTITY_POOL_ID";
		/// <summary>
		/// The region system names below become RegionEndpoint values through the two properties
		/// that follow.
		/// </summary>
		private const string CognitoPoolRegion = "us-east-1";
		private const string DynamoRegion = "us-east-1";
		private Amazon.Runtime.AWSCredentials _credentials;
		/// <summary>
		/// Static, so it is shared by all windows and by the static DeleteData; it is null until a
		/// constructor creates it successfully.
		/// </summary>
		private static AmazonDynamoDBClient dynamoDBClient;

		private RegionEndpoint _CognitoPoolRegion
		{
			get
			{
				return RegionEndpoint.GetBySystemName(CognitoPoolRegion);
			}
		}

		private RegionEndpoint _DynamoRegion
		{
			get
			{
				return RegionEndpoint.GetBySystemName(DynamoRegion);
			}
		}

		/// <summary>
		/// Creates the Cognito credentials on the first read and returns that same object on every
		/// later read.
		/// </summary>
		private Amazon.Runtime.AWSCredentials Credentials
		{
			get
			{
				if (_credentials == null)
				{
					_credentials = new CognitoAWSCredentials(IdentityPoolId, _CognitoPoolRegion);
					return _credentials;
				}
				else
				{
					return _credentials;
				}
			}
		}
		#endregion

		/// <summary>
		/// True while a download runs. The paging methods check it before each next page and stop
		/// once stopQuery has cleared it.
		/// </summary>
		private bool m_QueryIng = false;
		/// <summary>
		/// Progress window shown during batch downloads; null when none is open.
		/// </summary>
		private WaitWindow m_waitWindow;

		#region DataGrid기능 함수

		// 데이터 그리드 초기화
		private void initDataGridView()
		{
			//1. 데이터테이블 스키마 만들기
			DataTable table = new DataTable();
			table.Columns.Add("No", typeof(int));
			table.Columns.Add("CreateDate", typeof(string));
			table.Columns.Add("DeviceDate", typeof(string));
			table.Columns.Add("ID", typeof(string));
			table.Columns.Add("PM25", typeof(string));
			table.Columns.Add("PM1", typeof(string));
			table.Columns.Add("Co2", typeof(string));
			table.Columns.Add("Voc", typeof(string));
			table.Columns.Add("Temperature", typeof(string));
			table.Columns.Add("Humidity", typeof(string));
		}



		//트리 메뉴 생성

		private void MakeTreeView()
		{
			// With no locations the method returns before the root node is made, so the tree stays
			// empty.
			if (_deviceLocationList.Count <= 0)
			{ return; }

			TreeViewItem mainItem = new TreeViewItem();

			Image imageOfMainItem = new Image();
			imageOfMainItem.Source = new BitmapImage(new Uri("pack://application:,,,/images/Pritenex_64.png"));
			imageOfMainItem.Width = 64; imageOfMainItem.Height = 64;
			StackPanel pannel = new StackPanel();
			pannel.Orientation = Orientation.Horizontal;
			pannel.Children.Add(imageOfMainItem);
			mainItem.Header = pannel;
			mainItem.ExpandSubtree();

			//집 탭 생성
			foreach (DeviceLocation home in _deviceLocationList)
			{
				TreeViewItem homeItem = new TreeViewItem();

				StackPanel homePannel = new StackPanel();
				homePannel.Orientation = Orientation.Horizontal;

				Image homeImage = new Image();
				// Value 0 picks the home icon and 1 the office icon; 2 and every other value fall
				// to the third icon.
				switch (home.hometype)
				{
					case 0:
						homeImage.Source = new BitmapImage(new Uri("pack://application:,,,/images/kind_home_icon_select.png"));
						break;
					case 1:
						homeImage.Source = new BitmapImage(new Uri("pack://application:,,,/images/kind_office_icon_select.png"));
						break;
					case 2:
						homeImage.Source = new BitmapImage(new Uri("pack://application:,,,/images/kind_other_icon_select.png"));
						break;
					default:
						homeImage.Source = new BitmapImage(new Uri("pack://application:,,,/images/kind_other_icon_select.png"));
						break;
				}
				homeImage.Width = 32; homeImage.Height = 32;

				Label homeLabel = new Label();
				homeLabel.Content = home.homename;
				homeLabel.VerticalContentAlignment = VerticalAlignment.Center;

				homePannel.Children.Add(homeImage);
				homePannel.Children.Add(homeLabel);
				homeItem.Header = homePannel;

				// Holds the rooms first seen in this home, in order of first appearance, so each
				// room node is created only once.
				List<string> roomKeyLst = new List<string>();
				Dictionary<string, string> roomIdToName = new Dictionary<string, string>();

				Console.WriteLine(home.homename);

				//DB에 Roomid에 따른 Device 생성
				foreach (Device device in home.device)
				{
					// For devices A(room r1), B(r2) and C(r1), the result is r1 with [A, C], r2
					// with [B], and roomKeyLst [r1, r2]. Each device is also stamped with its home
					// name, which later forms file and folder names.
					if (_deviceLists.ContainsKey(device.roomidx))
					{
						List<Device> devList = null;
						_deviceLists.TryGetValue(device.roomidx, out devList);
						device.homename = home.homename;
						devList.Add(device);
					}
					else
					{
						List<Device> devList = new List<Device>();
						device.homename = home.homename;
						devList.Add(device);
						_deviceLists.Add(device.roomidx, devList);

						roomKeyLst.Add(device.roomidx);
						roomIdToName.Add(device.roomidx, device.roomname);
					}
				}

				//디바이스 리스트에 Room 생성
				foreach (string roomKey in roomKeyLst)
				{
					TreeViewItem roomItem = new TreeViewItem();

					CheckBox roomCheckBox = new CheckBox();
					// The third state (null) lets ChangeTreeHomeFolderCheckBoxState show that only
					// some devices of the room are checked.
					roomCheckBox.IsThreeState = true;
					roomCheckBox.Width = 16; roomCheckBox.Height = 16;
					roomCheckBox.Click += Roomckbox_Click;
					// Roomckbox_Click reads the room node from Tag to reach the device checkboxes
					// under it.
					roomCheckBox.Tag = roomItem;

					Image imageOfRoomItem = new Image();
					imageOfRoomItem.Source = new BitmapImage(new Uri("pack://application:,,,/images/foldericon.png"));
					imageOfRoomItem.Width = 32; imageOfRoomItem.Height = 32;

					Label lableOfroomItem = new Label();

					string roomName = roomIdToName[roomKey];

					lableOfroomItem.Content = roomName;
					lableOfroomItem.VerticalContentAlignment = VerticalAlignment.Center;

					StackPanel roomPannel = new StackPanel();
					roomPannel.Orientation = Orientation.Horizontal;
					roomPannel.Children.Add(roomCheckBox);
					roomPannel.Children.Add(imageOfRoomItem);
					roomPannel.Children.Add(lableOfroomItem);

					roomItem.Header = roomPannel;

					List<Device> devices = null;
					_deviceLists.TryGetValue(roomKey, out devices);

					foreach (Device dev in devices)
					{
						TreeViewItem deviceItem = new TreeViewItem();

						// These back references let a device checkbox handler recount its siblings
						// and set the room box.
						dev.parentTreeViewItem = roomItem;
						dev.parentCheckBox = roomCheckBox;

						CheckBox deviceCheckBox = new CheckBox();
						deviceCheckBox.Width = 16; deviceCheckBox.Height = 16;
						deviceCheckBox.Checked += TreeCheckBox_Checked;
						deviceCheckBox.Unchecked += TreeCheckBox_Unchecked;
						// The Checked and Unchecked handlers get the Device from Tag.
						deviceCheckBox.Tag = dev;

						Image deviceImage = new Image();
						deviceImage.Source = new BitmapImage(new Uri("pack://application:,,,/images/DeviceIconUnChecked_32.png"));
						deviceImage.Width = 32; deviceImage.Height = 32;
						deviceImage.Tag = "image";

						Label deviceLabel = new Label();
						deviceLabel.Content = dev.devicename;
						deviceLabel.VerticalContentAlignment = VerticalAlignment.Center;

						StackPanel devicePanel = new StackPanel();
						devicePanel.Orientation = Orientation.Horizontal;
						devicePanel.Children.Add(deviceCheckBox);
						devicePanel.Children.Add(deviceImage);
						devicePanel.Children.Add(deviceLabel);
						devicePanel.Height = 40;

						deviceItem.Header = devicePanel;
						// Only device nodes get a DataContext here. The selection handler uses it
						// to tell a device node from a home or room node.
						deviceItem.DataContext = dev;
						roomItem.Items.Add(deviceItem);

						// Indexes the node by MAC so that downloads can later change its icon and
						// checkbox.
						AddTreeViewItemToDictionary(dev.macaddress, deviceItem);
					}

					homeItem.Items.Add(roomItem);
				}

				mainItem.Items.Add(homeItem);
			}


			DeviceListTreeView.Items.Add(mainItem);
		}

		/// <summary>
		/// An existing entry is replaced, so the last node added for a MAC wins.
		/// </summary>
		private void AddTreeViewItemToDictionary(string deviceId, TreeViewItem item)
		{
			if (_treeItemDictionary.ContainsKey(deviceId))
			{
				_treeItemDictionary.Remove(deviceId);
				_treeItemDictionary.Add(deviceId, item);
			}
			else
			{
				_treeItemDictionary.Add(deviceId, item);
			}
		}

		private void InitTreeViewItemDictionary()
		{
			_treeItemDictionary.Clear();
		}

		/// <summary>
		/// Returns null when no node is indexed for the MAC.
		/// </summary>
		private TreeViewItem GetTreeViewItem(string deviceId)
		{
			TreeViewItem treeviewItem = null;
			if (_treeItemDictionary.TryGetValue(deviceId, out treeviewItem))
			{
				return treeviewItem;
			}
			else
			{
				return null;
			}
		}


		private delegate void SendTreeViewMessage(string deviceId, string flag);

		/// <summary>
		/// Swaps the first Image in the node header: "true" shows the checked icon and any other
		/// flag the unchecked one. An unknown MAC changes nothing. The header must be a StackPanel,
		/// as MakeTreeView builds it.
		/// </summary>
		private void SetTreeViewItemImage(string deviceId, string flag)
		{
			TreeViewItem treeviewItem = null;
			if (_treeItemDictionary.TryGetValue(deviceId, out treeviewItem))
			{
				StackPanel pannel = treeviewItem.Header as StackPanel;
				int len = pannel.Children.Count;
				for (int j = 0; j < len; j++)
				{
					if (pannel.Children[j] is Image)
					{
						Image img = (pannel.Children[j] as Image);
						if (flag == "true")
						{
							img.Source = new BitmapImage(new Uri("pack://application:,,,/images/DeviceIconChecked_32.png"));
						}
						else
						{
							img.Source = new BitmapImage(new Uri("pack://application:,,,/images/DeviceIconUnChecked_32.png"));
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Unchecking the box raises TreeCheckBox_Unchecked. That removes the device from
		/// _checkboxLst and recomputes the room checkbox.
		/// </summary>
		private void SetTreeViewItemCheckBoxOff(string deviceId)
		{
			TreeViewItem treeviewItem = null;
			if (_treeItemDictionary.TryGetValue(deviceId, out treeviewItem))
			{
				StackPanel pannel = treeviewItem.Header as StackPanel;
				int len = pannel.Children.Count;
				for (int j = 0; j < len; j++)
				{
					if (pannel.Children[j] is CheckBox)
					{
						(pannel.Children[j] as CheckBox).IsChecked = false;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Called from download tasks. Dispatcher.Invoke runs the change on the UI thread and
		/// blocks the calling thread until it is done.
		/// </summary>
		private void InvokeTreeViewItemImage(string deviceId, string flag)
		{
			this.Dispatcher.Invoke(() =>
			{
				this.SetTreeViewItemImage(deviceId, flag);
			});
		}

		/// <summary>
		/// Same marshaling as above, for unchecking a device node from a task thread.
		/// </summary>
		private void InvokeTreeViewItemCheckBoxOff(string deviceId)
		{
			this.Dispatcher.Invoke(() =>
			{
				this.SetTreeViewItemCheckBoxOff(deviceId);
			});
		}

		#endregion


		//roomCheckBox
		private void Roomckbox_Click(object sender, RoutedEventArgs e)
		{
			// Click fires after the three-state box has advanced through false → true → null →
			// false. Landing on true checks every device box. Landing on false or null takes the
			// second branch, which forces the room back to false and unchecks all devices, so a
			// click never leaves the room partial. Setting a box to the value it already has
			// raises no Checked or Unchecked event, so _checkboxLst gets no duplicates.
			CheckBox checkbox = sender as CheckBox;
			if (checkbox.IsChecked == true)
			{
				foreach (var item in (checkbox.Tag as TreeViewItem).Items)
				{
					foreach (var child in ((item as TreeViewItem).Header as StackPanel).Children)
					{
						if (child is CheckBox)
						{
							(child as CheckBox).IsChecked = true;
						}
					}
				}
			}
			else if (checkbox.IsChecked == false || !checkbox.IsChecked.HasValue) //cancel or nocancel
			{
				checkbox.IsChecked = false;
				foreach (var item in (checkbox.Tag as TreeViewItem).Items)
				{
					foreach (var child in ((item as TreeViewItem).Header as StackPanel).Children)
					{
						if (child is CheckBox)
						{
							(child as CheckBox).IsChecked = false;
						}
					}
				}
			}
			else if (checkbox.IsChecked == null) //threestate
			{
				Console.WriteLine("threeState");
			}
		}

		private void Roomckbox_CheckedChanged(object sender, EventArgs e)
		{

		}


		#region Window기능 함수

		/// <summary>
		/// Static entry point for callers outside this class; it acts on the window held in
		/// Manager.
		/// </summary>
		public static void StopQuery()
		{
			Manager.stopQuery();
		}

		/// <summary>
		/// Drops the wait-window reference without closing it. It clears m_QueryIng so paging stops
		/// at the next page, and turns the window and all three buttons back on.
		/// </summary>
		private void stopQuery()
		{
			if (m_waitWindow != null)
			{
				m_waitWindow = null;
			}

			m_QueryIng = false;
			this.IsEnabled = true;
			excuteButton.IsEnabled = true;
			toCSVButton.IsEnabled = true;
			BatchDownLoadButton.IsEnabled = true;
		}

		/// <summary>
		/// Queries from the start of the local current day, with at most 1440 items per page.
		/// </summary>
		public void QueryToday(string macaddress)
		{
			DateTime today = DateTime.Now;
			QueryOneday(macaddress, today.Year, today.Month, today.Day, 1440, null);
		}

		// 일간 데이터 가져오기 (UTC벗어나는 경우 구현 X) (테스트용)
		private async void QueryOneday(string macaddress, int startYear, int startMonth, int startDay, int limit = 1440, Dictionary<string, AttributeValue> lastKeyEvaluated = null)
		{
			if (dynamoDBClient == null)
				return;

			// The start is local midnight converted to UTC; at UTC+9 that is 15:00 UTC on the
			// previous day. The end is 23:59:59 local, seven days later, also converted to UTC.
			DateTime start = new DateTime(startYear, startMonth, startDay, 0, 0, 0, DateTimeKind.Local).ToUniversalTime();
			DateTime end = new DateTime(startYear, startMonth, startDay, 23, 59, 59, DateTimeKind.Local).AddDays(7).ToUniversalTime();

			DeviceDataList.Clear();

			QueryRequest queryRequest = new QueryRequest();

			string startUtc = GetMillisecondsByDateTime(start).ToString();
			string endUtc = GetMillisecondsByDateTime(end).ToString();

			string tableName = "SydaniaIotDynamoDB";
			queryRequest.TableName = tableName;

			// The partition key SeqNumber must equal the MAC address. The sort key SeqSort must
			// lie between the two epoch-millisecond bounds, both bounds included.
			queryRequest.KeyConditions = new Dictionary<string, Condition>
			{
				{
					"SeqNumber", new Condition
					{
						 ComparisonOperator = ComparisonOperator.EQ,
						 AttributeValueList = new List<AttributeValue>
						 {
							 new AttributeValue { S = macaddress }
						 }
					}
				},
				{
					"SeqSort", new Condition
					{
						 ComparisonOperator = ComparisonOperator.BETWEEN,
						 AttributeValueList = new List<AttributeValue>
						 {
							 // 값은 표준시로 맞춰서
							 new AttributeValue { N = startUtc },
							 new AttributeValue { N = endUtc }
						 }
					}
				}
			};

			// Only the key and Payload attributes come back, with at most limit items per page.
			// ScanIndexForward true returns them in ascending SeqSort order.
			queryRequest.ProjectionExpression = "SeqNumber, SeqSort, Payload";
			queryRequest.ConsistentRead = true;
			queryRequest.Limit = limit;
			queryRequest.ExclusiveStartKey = lastKeyEvaluated;
			queryRequest.ReturnConsumedCapacity = "TOTAL";
			queryRequest.ScanIndexForward = true;

			var result = dynamoDBClient.QueryAsync(queryRequest);

			// Rows whose Payload is marked NULL are skipped; each other row becomes a DeviceDBUnit
			// built from the payload and its SeqSort.
			foreach (var item in (await result).Items)
			{
				var payloadAV = item["Payload"];
				var seqSortAV = item["SeqSort"];

				if (payloadAV != null && payloadAV.NULL != true)
				{
					DeviceDBUnit unit = new DeviceDBUnit();
					unit.Create(payloadAV, long.Parse(seqSortAV.N));
					DeviceDataList.Add(unit);
				}
			}

			// Result is safe to read here because the task has already been awaited. A non-empty
			// LastEvaluatedKey means more pages remain. The recursive call passes it as
			// ExclusiveStartKey and is not awaited.
			lastKeyEvaluated = result.Result.LastEvaluatedKey;
			if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
			{
				QueryOneday(macaddress, startYear, startMonth, startDay, limit, lastKeyEvaluated);
			}
		}
		//End QueryOneDay function
		//밀리세컨드 밀리초 값으로 바꾸기
		private long GetMillisecondsByDateTime(DateTime utcdate)
		{
			// DateTime subtraction ignores Kind, so the argument must already be in UTC. For
			// example, 1970-01-02 00:00 UTC gives 86,400,000. Any fractional millisecond is
			// dropped by the cast.
			return (long)(utcdate.Subtract(utc19700101)).TotalMilliseconds;
		}



		// 날자를 지정할때 사용
		public async void QueryStartEndday(string macaddress, DateTime startDay, DateTime endDay, int limit = 1440, Dictionary<string, AttributeValue> lastKeyEvaluated = null)
		{
			// Queries one device over a date range with paging, filling the grid and
			// DeviceDataList page by page. With no client it returns at once.
			if (dynamoDBClient == null)
				return;

			// The start is used exactly as given, so the caller must pass a UTC value. The end is
			// widened to 23:59:59 local on endDay and then converted to UTC.
			DateTime start = startDay;
			DateTime end = new DateTime(endDay.Year, endDay.Month, endDay.Day, 23, 59, 59, DateTimeKind.Local).ToUniversalTime();

			QueryRequest queryRequest = new QueryRequest();

			string startUtc = GetMillisecondsByDateTime(start).ToString();
			string endUtc = GetMillisecondsByDateTime(end).ToString();
			string tableName = "SydaniaIotDynamoDB";
			queryRequest.TableName = tableName;

			queryRequest.KeyConditions = new Dictionary<string, Condition>
			{
			{
				"SeqNumber", new Condition
				{
					 ComparisonOperator = ComparisonOperator.EQ,
					 AttributeValueList = new List<AttributeValue>
					 {
						 new AttributeValue { S = macaddress }
					 }
				}
			},
			{
				"SeqSort", new Condition
				{
					 ComparisonOperator = ComparisonOperator.BETWEEN,
					 AttributeValueList = new List<AttributeValue>
					 {
						 // Data Tiem은 standard타임 을 UTC타임으로 바꿔줘야 한다.
						 new AttributeValue { N = startUtc },
						 new AttributeValue { N = endUtc }
					 }
				}
			}
			};

			queryRequest.ProjectionExpression = "SeqNumber, SeqSort, Payload";
			queryRequest.ConsistentRead = true;
			queryRequest.ExclusiveStartKey = lastKeyEvaluated;
			queryRequest.ReturnConsumedCapacity = "TOTAL";
			queryRequest.ScanIndexForward = true;

			var result = dynamoDBClient.QueryAsync(queryRequest);

			foreach (var item in (await result).Items)
			{
				var payloadAV = item["Payload"];
				var seqSortAV = item["SeqSort"];

				if (payloadAV != null && payloadAV.NULL != true)
				{
					// count is the class field, so row numbers keep increasing across pages. Each
					// row is labeled with the current DeviceName text.
					count += 1;
					DeviceDBUnit unit = new DeviceDBUnit(count, payloadAV, long.Parse(seqSortAV.N), DeviceName.Text);
					dataGrid.Items.Add(unit);
					DeviceDataList.Add(unit);
				}
			}

			lastKeyEvaluated = result.Result.LastEvaluatedKey;
			if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
			{
				// Once the download is stopped, the method re-enables the execute and CSV buttons
				// and returns. Rows already received stay in the grid but are not cached.
				if (m_QueryIng == false)
				{
					excuteButton.IsEnabled = true;
					toCSVButton.IsEnabled = true;
					return;
				}

				// Shows the running row count before the next page is requested.
				if (m_waitWindow != null)
				{
					m_waitWindow.SetProcessText(string.Format("Receiving data ({0}), Please wait...", count));
				}
				QueryStartEndday(macaddress, startDay, endDay, limit, lastKeyEvaluated);
			}
			else
			{
				//2. 단일 다운로드 부분
				m_QueryIng = false;
				// Last page: the wait window is closed and the main window and buttons are turned
				// back on before the result is checked.
				if (m_waitWindow != null)
				{
					m_waitWindow.Close();
					m_waitWindow = null;
				}

				this.IsEnabled = true;

				excuteButton.IsEnabled = true;
				toCSVButton.IsEnabled = true;


				// With no rows the device label is cleared and nothing is cached, so the device
				// icon keeps its unchecked look.
				if (DeviceDataList.Count <= 0)
				{
					home_office_deviceName_label.Text = "";
					return;
				}

				// Stores the rows under the MAC so that selecting the device later reloads them
				// from the cache instead of querying again.
				_dataManager.CloneData(macaddress, DeviceDataList);

				SetTreeViewItemImage(macaddress, "true");
			}
		}

		/// <summary>
		/// Deletes one item, whose sort key is the fixed value below, from the named table. Being
		/// static, it uses the shared client, so a constructor must have created that client first.
		/// </summary>
		public static void DeleteData(string macaddress, string tableName)
		{
			DeleteItemRequest deleteRequest = new DeleteItemRequest()
			{
				TableName = tableName,
				Key = new Dictionary<string, AttributeValue>()
					{
						{ "SeqNumber", new AttributeValue { S = macaddress } },
						{ "SeqSort", new AttributeValue { N = "1585383292262" }}
					}
			};

			dynamoDBClient.DeleteItem(deleteRequest);

		}


		// 선택한 데이터 삭제 (샘플 코드)
		public static void BatchDeleteItemTest()
		{
			// Builds its own client from the SDK's default credentials and region rather than the
			// shared Cognito client.
			AmazonDynamoDBClient client = new AmazonDynamoDBClient();
			string tableName1 = "Forum";
			string tableName2 = "Thread";
			// One batch puts an item into the first table and puts and deletes items in the
			// second; both tables are listed in the same request.
			BatchWriteItemRequest request = new BatchWriteItemRequest
			{
				RequestItems = new Dictionary<string, List<WriteRequest>>()
				{
					{
						tableName1, new List<WriteRequest>
						{
							new WriteRequest
							{
								PutRequest = new PutRequest
								{
									Item = new Dictionary<string, AttributeValue>()
								   {
									   {"Name", new AttributeValue { S = "Amazon S3 forum"}},
									   {"Threads", new AttributeValue {N = "0"}}
								   }
								}
							},
						}
					},
					{
						tableName2, new List<WriteRequest>
						{
							new WriteRequest
							{
								PutRequest = new PutRequest
								{
									Item = new Dictionary<string, AttributeValue>
									{
										{"ForumName", new AttributeValue { S = "Amazon S3 forum"}},
										{"Subject", new AttributeValue { S = "My sample question"}},
										{"Message", new AttributeValue { S = "Message Text."}},
										{"KeywordTags", new AttributeValue{SS = new List<string>{"Amazon S3", "Bucket"} } }
									}
								}
							},
							new WriteRequest
							{
								DeleteRequest = new DeleteRequest
								{
									Key = new Dictionary<string, AttributeValue>
									{
										{"ForumName", new AttributeValue { S = "Some forum name"}},
										{"Subject", new AttributeValue { S = "Some subject"}}
									}
								}
							}
						}
					}
				}
			};

			client.BatchWriteItem(request);
		}

		/// <summary>
		/// Deletes every row in DeviceDataList from the table. Each key is the MAC currently in
		/// inputMacAdress plus the row's SeqSort, so the text box must hold the MAC of the loaded
		/// rows. With 60 rows, i takes 0, 25 and 50, giving batches of 25, 25 and 10.
		/// </summary>
		public void BatchDeleteItems()
		{
			if (dynamoDBClient == null)
				return;

			string tableName = "SydaniaIotDynamoDB";
			// DynamoDB takes at most 25 write requests in one BatchWriteItem call.
			for (int i = 0; i < DeviceDataList.Count; i += 25)
			{
				List<WriteRequest> deleteRequests = new List<WriteRequest>();
				foreach (DeviceDBUnit unit in DeviceDataList.Skip(i).Take(25))
				{
					deleteRequests.Add(new WriteRequest
					{
						DeleteRequest = new DeleteRequest
						{
							Key = new Dictionary<string, AttributeValue>
							{
								{ "SeqNumber", new AttributeValue { S = inputMacAdress.Text } },
								{ "SeqSort", new AttributeValue { N = unit.SeqSort.ToString() } }
							}
						}
					});
				}

				BatchWriteItemRequest request = new BatchWriteItemRequest
				{
					RequestItems = new Dictionary<string, List<WriteRequest>>()
					{
						{ tableName, deleteRequests }
					}
				};
				// If a batch throws, the loop stops here and the cache and grid below stay as they
				// were. The caller shows the error.
				dynamoDBClient.BatchWriteItem(request);
			}

			// Runs only after every batch was sent. It drops the cached rows for the MAC and
			// empties the list and the grid.
			_dataManager.DeleteData(inputMacAdress.Text);
			DeviceDataList.Clear();
			dataGrid.Items.Clear();
		}
		#endregion

		#region DataGridSelectedOption
		private DateTime dateStart;
		private DateTime dateEnd;
		private string startDateStr;
		private string endDateStr;
		private string dateRangeStr;
		/// <summary>
		/// Running row number used by QueryStartEndday. This method never resets it between
		/// queries.
		/// </summary>
		private int count = 0;
		#endregion

		#region 이벤트
		//Search Event
		//검색 이벤트 시작

		//날짜 바인등
		private void DatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
		{
			// Stores both dates only when both pickers have a value. The yyyy-MM-dd strings appear
			// in the delete confirmation text.
			if (DatePickStart.SelectedDate.HasValue)
			{
				if (DatePickEnd.SelectedDate.HasValue)
				{
					dateStart = (DatePickStart.SelectedDate.Value);
					dateEnd = (DatePickEnd.SelectedDate.Value);
					startDateStr = DatePickStart.SelectedDate.Value.ToString("yyyy-MM-dd");
					endDateStr = DatePickEnd.SelectedDate.Value.ToString("yyyy-MM-dd");
					QueryDateDescripLabel.Content = "You can search and save data up to the last 90 days.";
				}
			}
		}

		//excute 이벤트
		private void Execute_Button_Click(object sender, RoutedEventArgs e)
		{
			if (_checkboxLst.Count <= 0)
			{
				MessageBox.Show(this, "Select the check box of the device to data download.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
			}

			//1. 체크 박스가 한 개 이상이면 다중 다운로드
			if (DatePickStart.SelectedDate > DatePickEnd.SelectedDate)
			{
				MessageBox.Show(this, "Warning startDate > endDate.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			// Set before the download starts so that the paging methods keep requesting pages.
			m_QueryIng = true;
			_downloadCount = 0;
			if (_checkboxLst.Count >= 1)
			{
				// Copies each checked device into the snapshot that is used again when the whole
				// download completes.
				_checkboxLstBackup = _checkboxLst.ConvertAll(o => new Device(o));

				//treeview 다운로드하는 부분 이미지 바꿔주기
				foreach (KeyValuePair<string, TreeViewItem> item in _treeItemDictionary)
				{
					StackPanel pannel = item.Value.Header as StackPanel;
					int len = pannel.Children.Count;
					for (int j = 0; j < len; j++)
					{
						if (pannel.Children[j] is CheckBox)
						{
							bool? isCheck = (pannel.Children[j] as CheckBox).IsChecked;
							if (isCheck == true)
							{
								_downloadCount++;
								for (int i = 0; i < len; i++)
								{
									if (pannel.Children[i] is Image)
									{
										(pannel.Children[i] as Image).Source = new BitmapImage(new Uri("pack://application:,,,/images/DeviceIconUnChecked_32.png"));
										break;
									}
								}
							}
						}
					}
				}

				DownloadProgreeBarTextBlock.Text = string.Format("{0}/{1}", _currentDownloadCount, _downloadCount);
				BatchDataDownload();
			}
		}

		private void ShowNoDataLabel()
		{
			NoDataLabel.Visibility = Visibility.Visible;
		}

		private void UnShowNoDataLabel()
		{
			NoDataLabel.Visibility = Visibility.Hidden;
		}

		//toCSV 이벤트
		private void SaveToExcel_Button_Click(object sender, RoutedEventArgs e)
		{

			// With nothing checked, the shown device is written to a file the user picks. With
			// devices checked, DataBatchSave writes every checked device's cached rows under the
			// save folder.
			if (_checkboxLst.Count <= 0)
			{
				if (dataGrid.Items.Count <= 0)
				{
					MessageBox.Show(this, "No data to process.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					return;
				}
				SaveFileDialog saveDialog = new SaveFileDialog();
				// The suggested name is Id_yyyy-MM-dd_yyyy-MM-dd.csv, taken from the first and
				// last rows. The guard above checks the grid count, while these lines index
				// DeviceDataList; the two are filled together.
				DateTime startDate = DateTime.Parse(DeviceDataList[0].DeviceTime);
				DateTime endDate = DateTime.Parse(DeviceDataList[DeviceDataList.Count - 1].DeviceTime);
				saveDialog.Filter = "CSV File (*.csv)|*.csv";
				saveDialog.FileName = string.Format("{0}_{1}_{2}.csv", DeviceDataList[0].Id, startDate.ToString("yyyy-MM-dd"), endDate.ToString("yyyy-MM-dd"));
				if (saveDialog.ShowDialog() == true)
				{
					try
					{
						SaveToCSV(saveDialog.FileName);
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, string.Format("Save Excel Error : {0}", ex.Message), "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				}
			}
			else
			{
				DataBatchSave();
			}
		}

		#region 다운로드 하는 루틴

		//CVS 다운로드 시작
		private void ExportDataGridToCSV(string fileName)
		{
			// Writes a header line and one line per row in DeviceDataList. The ID column repeats
			// the first row's Id on every line, and an empty list throws at the index below.
			string[] csv_head = new string[] { "No", "CreateDate", "DeviceDate", "ID", "PM25", "PM1", "Co2", "Voc", "Temperature", "Humidity" };
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}\n", csv_head[0], //No
																	   csv_head[1], //CreateTime
																	   csv_head[2], //DeviceTime
																	   csv_head[3], //Id,
																	   csv_head[4], //Pm25, 
																	   csv_head[5], //Pm10, 
																	   csv_head[6], //Co2,
																	   csv_head[7], //Voc, 
																	   csv_head[8], //Temp,
																	   csv_head[9]); //Humi
			string macAddress = DeviceDataList[0].Id;

			for (int i = 0; i < DeviceDataList.Count; i++)
			{
				sb.AppendFormat("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}\n",  DeviceDataList[i].No,
																			  DeviceDataList[i].CreateTime,
																			  DeviceDataList[i].DeviceTime, 
																			  macAddress,
																			  DeviceDataList[i].Pm25, 
																			  DeviceDataList[i].Pm10, 
																			  DeviceDataList[i].Co2,
																			  DeviceDataList[i].Voc, 
																			  DeviceDataList[i].Temp, 
																			  DeviceDataList[i].Humi);
			}

			// The second argument false overwrites any existing file. On .NET Framework,
			// Encoding.Default is the system ANSI code page.
			using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default))
			{
				sw.Write(sb.ToString());
				sw.Close();
			}
		}

		/// <summary>
		/// Writes a Device line, a SaveDate line and a column header, then one line per row. The ID
		/// column uses the first row's Id for every line. An empty list throws at the index below,
		/// which the caller's catch reports.
		/// </summary>
		private void SaveToCSV(string fileName)
		{
			using (StreamWriter sw = new StreamWriter(fileName, false, Encoding.Default))
			{
				sw.WriteLine("Device: {0}", _currentselectedFileName);
				sw.WriteLine("SaveDate: {0}", DateTime.Now);
				sw.WriteLine("No, MeasuredTime, ID, PM2.5, PM1.0, CO2, Voc, Temperature, Humidity");
				string macAddress = DeviceDataList[0].Id;

				foreach (DeviceDBUnit deviceDB in DeviceDataList)
				{
					string voc = deviceDB.Voc.ToString();
					string temp = deviceDB.Temp.ToString();
					sw.WriteLine("{0},{1},{2},{3},{4},{5},{6},{7},{8}", deviceDB.No, deviceDB.DeviceTime, macAddress, 
																		  deviceDB.Pm25, deviceDB.Pm10, deviceDB.Co2, voc,
																		  temp, deviceDB.Humi);
				}

				sw.Close();
			}

		}

		#endregion

		private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Deletes the loaded rows after a Yes/No confirmation that names the MAC and the picked
		/// date strings. Errors from the service are shown instead of escaping the handler.
		/// </summary>
		private void Button_Click_2(object sender, RoutedEventArgs e)
		{

			if (DeviceDataList.Count <= 0)
			{
				MessageBox.Show("삭제할 데이타가 없습니다!!\n데이타를 삭제하시려면 디바이스의 삭제할 기간 데이타를 불러오세요.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}

			dateRangeStr = string.Format("DeviceID: \" {0} \"의 {1} ~ {2} 기간의\n데이타를 삭제하시겠습니까?\n\n삭제를 하시면 데이타 복구가 되지 않습니다.",
				inputMacAdress.Text, startDateStr, endDateStr);

			if (MessageBox.Show(dateRangeStr, "삭제 확인", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
			{
				try
				{
					BatchDeleteItems();
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
		}

		//디바이스 트리뷰 선택 이벤트
		private void DeviceListTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// A device node fills the MAC and name fields. If the cache has rows for it, the grid
			// shows them; if the cache holds an empty list, the no-data label appears. A device
			// that was never downloaded leaves the grid as it is. A home or room node clears the
			// fields and the selection.
			TreeViewItem item = DeviceListTreeView.SelectedItem as TreeViewItem;

			if (item == null)
			{
				return;
			}

			Console.WriteLine("Select Item" + item.Header?.ToString());
			if (item.DataContext != null)
			{
				_selectedDevice = (item.DataContext as Device);
				inputMacAdress.Text = _selectedDevice.macaddress;
				// This "home-room-device" text becomes both the name field and the Device line in
				// SaveToCSV.
				_currentselectedFileName = _selectedDevice.homename + "-" + _selectedDevice.roomname + "-" + _selectedDevice.devicename;
				DeviceName.Text = _currentselectedFileName;

				// 선택한 Device를 체크해서 데이타 로드 여부 확인 없다면 로드 안함
				if (_dataManager.isCheckData(_selectedDevice.macaddress))
				{
					DeviceDataList.Clear();
					dataGrid.Items.Clear();
					UnShowNoDataLabel();
					List<DeviceDBUnit> dataList = _dataManager.LoadData(_selectedDevice.macaddress);
					if (dataList.Count > 0)
					{
						foreach (DeviceDBUnit deviceUnit in dataList)
						{
							DeviceDataList.Add(deviceUnit);
							dataGrid.Items.Add(deviceUnit);
						}
						home_office_deviceName_label.Text = dataList[0].Id;
					}
					else
					{
						DeviceDataList.Clear();
						dataGrid.Items.Clear();
						ShowNoDataLabel();
						home_office_deviceName_label.Text = "";
					}
				}
				else
				{
					UnShowNoDataLabel();
				}
			}
			else
			{
				inputMacAdress.Text = "";
				DeviceName.Text = "";
				_selectedDevice = null;
			}

			// With auto date on, every selection resets the pickers to the last 90 days ending
			// now.
			if (AutoDateCheckBox.IsChecked.Value)
			{
				dateStart = DateTime.Now.AddDays(-90);
				dateEnd = DateTime.Now;
				DatePickStart.SelectedDate = dateStart;
				DatePickEnd.SelectedDate = dateEnd;
			}
		}

		/// <summary>
		/// Checking locks both pickers to now minus 90 days through now and refreshes the date
		/// strings. Unchecking unlocks the pickers and clears the hint.
		/// </summary>
		private void AutoDateChangedEventHandler(object sender, RoutedEventArgs e)
		{
			if (AutoDateCheckBox.IsChecked.Value)
			{
				_currentMaddress = inputMacAdress.Text;
				dateStart = DateTime.Now.AddDays(-90);
				dateEnd = DateTime.Now;
				DatePickStart.IsEnabled = false;
				DatePickEnd.IsEnabled = false;
				DatePickStart.SelectedDate = dateStart;
				DatePickEnd.SelectedDate = dateEnd;
				startDateStr = DatePickStart.SelectedDate.Value.ToString("yyyy-MM-dd");
				endDateStr = DatePickEnd.SelectedDate.Value.ToString("yyyy-MM-dd");
				QueryDateDescripLabel.Content = "You can search and save data up to the last 90 days.";
			}
			else
			{
				DatePickStart.IsEnabled = true;
				DatePickEnd.IsEnabled = true;
				QueryDateDescripLabel.Content = "";
			}
			Console.WriteLine("checked");
		}

		#endregion

		#region 트리뷰 아이템 체크 관련 함수

		/// <summary>
		/// Checks every checkbox found in the headers of the child nodes of the node held in Tag.
		/// </summary>
		private void TreeHomeFolderCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			foreach (var item in (((sender as CheckBox).Tag as TreeViewItem).Items))
			{
				foreach (var child in ((item as TreeViewItem).Header as StackPanel).Children)
				{
					if (child is CheckBox)
					{
						(child as CheckBox).IsChecked = true;
					}
				}
			}
		}

		/// <summary>
		/// Counts the device checkboxes in the room and how many are checked, then sets the room
		/// box. For example, with 3 devices: 3 checked gives true, 0 gives false, and 2 gives null
		/// (partial). It runs after the device box has already changed, so that box is counted in
		/// its new state.
		/// </summary>
		private void ChangeTreeHomeFolderCheckBoxState(CheckBox checkBox)
		{
			int maxChildCount = 0;
			Device device = checkBox.Tag as Device;
			TreeViewItem parentItem = device.parentTreeViewItem;
			foreach (var item in parentItem.Items)
			{
				foreach (var child in ((item as TreeViewItem).Header as StackPanel).Children)
				{
					if (child is CheckBox)
					{
						maxChildCount++;
					}
				}
			}

			int checkChildCount = 0;
			foreach (var item in parentItem.Items)
			{
				foreach (var child in ((item as TreeViewItem).Header as StackPanel).Children)
				{
					if (child is CheckBox)
					{
						bool? isCheck = (child as CheckBox).IsChecked;
						if (isCheck.Value == true)
						{
							checkChildCount++;
						}
					}
				}
			}

			if (maxChildCount == checkChildCount)
			{
				device.parentCheckBox.IsChecked = true;
			}
			else if (checkChildCount <= 0)
			{
				device.parentCheckBox.IsChecked = false;
			}
			else
			{
				device.parentCheckBox.IsChecked = null;
			}
		}

		private void TreeHomeFolderCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			foreach (var item in (((sender as CheckBox).Tag as TreeViewItem).Items))
			{
				foreach (var child in ((item as TreeViewItem).Header as StackPanel).Children)
				{
					if (child is CheckBox)
					{
						(child as CheckBox).IsChecked = false;
					}
				}
			}
		}

		// home1-Checkbox TreeView Checked
		private void TreeCheckBox_Checked(object sender, RoutedEventArgs e)
		{
			// Checked fires only on a real change, so a device is added once per check. The room
			// box is recomputed before the list changes.
			CheckBox ckbox = sender as CheckBox;
			//1. type 구별
			Device device = ckbox.Tag as Device;

			Console.WriteLine("ckbox.tag = " + device.macaddress);
			//2. 디바이스 이면 리스트에 ADD
			Console.WriteLine("checked");
			ChangeTreeHomeFolderCheckBoxState(ckbox);
			_checkboxLst.Add(device);
		}

		private void TreeCheckBox_Unchecked(object sender, RoutedEventArgs e)
		{
			CheckBox ckbox = sender as CheckBox;
			//1. type 구별
			Device device = ckbox.Tag as Device;

			Console.WriteLine("ckbox.tag = " + device.macaddress);

			Console.WriteLine("Unchecked");
			ChangeTreeHomeFolderCheckBoxState(ckbox);
			// Removes by reference. The Tag object is the same Device instance that was added.
			_checkboxLst.Remove(device);
		}

		#endregion

		#region 배치 다운로드 관련 함수
		// 배치 다운로드 시작

		private void BatchDataDownload()
		{
			// For each checked device, chooses a start date, skips devices whose range falls
			// before their creation date and drops any cached entry. Each remaining device gets a
			// task that is not yet started. AsyncQueryStartEndday is async void, so a task
			// finishes at its first await. Download completion is therefore tracked by
			// InvokeDownloadProgressBar, not by these tasks.
			DeviceDataList.Clear();
			dataGrid.Items.Clear();

			//1. 다운로드할 작업 리스트 만들기
			List<Task> taskLst = new List<Task>();
			foreach (var dv in _checkboxLst)
			{
				Console.WriteLine("macAddress = " + dv.macaddress);
				if (AutoDateCheckBox.IsChecked.Value)
				{
					// Auto date: the start is now minus 90 days in UTC, moved forward to the
					// creation date when the device is newer than that.
					DateTime startDate = DateTime.Now.AddDays(-90);
					startDate = startDate.ToUniversalTime();

					if (startDate < DateTime.Parse(dv.createdate))
					{
						startDate = DateTime.Parse(dv.createdate);
					}

					if (startDate > DateTime.Now)
					{
						MessageBox.Show(this, "Warning startDate > endDate.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
						continue;
					}

					// Removing the old entry first means a failed or stopped query leaves no data
					// from an earlier download.
					if (_dataManager.isCheckData(dv.macaddress))
					{
						_dataManager.deleteKeyValue(dv.macaddress);
					}

					string deviceName = dv.homename + "-" + dv.roomname + "-" + dv.devicename;
					
					// Within this loop, dv, startDate and deviceName are fresh variables on each
					// pass, so each task captures its own device and dates.
					Task task = new Task(() =>
					{
						AsyncQueryStartEndday(0, dv.macaddress, startDate, DateTime.Now, new List<DeviceDBUnit>(), deviceName);
					});
					taskLst.Add(task);
				}
				else if (DatePickStart.SelectedDate.HasValue)
				{
					if (DatePickEnd.SelectedDate.HasValue)
					{
						DateTime pickedStartDate = DatePickStart.SelectedDate.Value;
						DateTime pickedEndDate = DatePickEnd.SelectedDate.Value;
						// Extends the picked end day to 23:59:59 by rebuilding and reparsing the
						// short date string in the current culture.
						pickedEndDate = DateTime.Parse(pickedEndDate.ToShortDateString() + " 23:59:59");
						DateTime startDate;
						// If the picked start is before the device was created, the query starts
						// at the creation date when the range covers it, and otherwise the device
						// is skipped. Example: created on day 10, picked days 1–20 starts on day
						// 10; picked days 1–5 is skipped.
						if (DatePickStart.SelectedDate.Value < DateTime.Parse(dv.createdate))
						{
							if (pickedStartDate < DateTime.Parse(dv.createdate) && pickedEndDate >= DateTime.Parse(dv.createdate))
							{
								startDate = DateTime.Parse(dv.createdate);
							}
							else
							{
								continue;
							} 
						}
						else
						{
							// Otherwise the query starts at local midnight of the picked day,
							// converted to UTC. The device is skipped if the whole range ends
							// before its creation.
							startDate = DateTime.Parse(pickedStartDate.ToShortDateString() + " 00:00:00").ToUniversalTime();

							if (pickedEndDate < DateTime.Parse(dv.createdate))
							{
								continue;
							}
						}

						if (startDate > DateTime.Now)
						{
							MessageBox.Show(this, "Warning startDate > endDate.", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
							continue;
						}

						if (_dataManager.isCheckData(dv.macaddress))
						{
							_dataManager.deleteKeyValue(dv.macaddress);
						}

						string deviceName = dv.homename + "-" + dv.roomname + "-" + dv.devicename;

						Task task = new Task(() =>
						{
							AsyncQueryStartEndday(0, dv.macaddress, startDate, pickedEndDate, new List<DeviceDBUnit>(), deviceName);
						});
						taskLst.Add(task);
					}
				}

			}
			// Sets up progress, disables the buttons and the window, shows the wait window, then
			// starts every task, all with their lists already built.
			if (taskLst.Count > 0)
			{
				if (m_waitWindow == null)
				{
					m_waitWindow = new WaitWindow();
					m_waitWindow.Owner = this;
					m_waitWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				}

				// Replaces the count from the button handlers with the number of tasks actually
				// started, so skipped devices do not keep completion from being reached.
				_downloadCount = taskLst.Count;
				_currentDownloadCount = 0;
				DownloadProgressBar.Value = 0.0f;
				BatchDownLoadButton.IsEnabled = false;
				excuteButton.IsEnabled = false;
				toCSVButton.IsEnabled = false;

				m_waitWindow.Show();
				this.IsEnabled = false;
				UnShowNoDataLabel();

				for (int i = 0; i < taskLst.Count; i++)
				{
					taskLst[i].Start();
				}
			}
			else
			{
				// With no tasks, stopQuery turns the UI back on at once.
				_downloadCount = taskLst.Count;
				_currentDownloadCount = 0;
				DownloadProgressBar.Value = 0.0f;
				stopQuery();
			}
		}

		//in task one
		public async void AsyncQueryStartEndday(int count, string macaddress, DateTime startDay, DateTime endDay, List<DeviceDBUnit> dataList, string deviceName,
											    int limit =1440, Dictionary<string, AttributeValue> lastKeyEvaluated = null)
		{
			// Runs first on a thread-pool thread, so every UI change below goes through the
			// Dispatcher. count carries the row number across pages, and dataList collects the
			// rows from all pages.
			if (dynamoDBClient == null)
				return;

			if(m_waitWindow != null)
				m_waitWindow.InvokeSetProcessText(string.Format("Receiving data ({0}), Please wait...", count));

			DateTime start = startDay;
			// The end is 23:59:59 local on endDay converted to UTC; the start must already be in
			// UTC.
			DateTime end = new DateTime(endDay.Year, endDay.Month, endDay.Day, 23, 59, 59, DateTimeKind.Local).ToUniversalTime();

			QueryRequest queryRequest = new QueryRequest();

			string startUtc = GetMillisecondsByDateTime(start).ToString();
			string endUtc = GetMillisecondsByDateTime(end).ToString();
			string tableName = "SydaniaIotDynamoDB";
			queryRequest.TableName = tableName;

			queryRequest.KeyConditions = new Dictionary<string, Condition>
			{
			{
				"SeqNumber", new Condition
				{
					 ComparisonOperator = ComparisonOperator.EQ,
					 AttributeValueList = new List<AttributeValue>
					 {
						 new AttributeValue { S = macaddress }
					 }
				}
			},
			{
				"SeqSort", new Condition
				{
					 ComparisonOperator = ComparisonOperator.BETWEEN,
					 AttributeValueList = new List<AttributeValue>
					 {
						 new AttributeValue { N = startUtc },
						 new AttributeValue { N = endUtc }
					 }
				}
			}
			};

			queryRequest.ProjectionExpression = "SeqNumber, SeqSort, Payload";
			queryRequest.ConsistentRead = true;
			queryRequest.ExclusiveStartKey = lastKeyEvaluated;
			queryRequest.ReturnConsumedCapacity = "TOTAL";
			queryRequest.ScanIndexForward = true;
			// The request is created here and awaited inside the try below, so a failed query
			// lands in the catch.
			var result = dynamoDBClient.QueryAsync(queryRequest);
			try
			{
				await result;
			}
			catch (Exception ex)
			{
				// A failed query stops the whole download as Cancel does: closing the wait window
				// runs stopQuery, which turns the window and the buttons back on.
				this.Dispatcher.Invoke(() =>
				{
					if (m_waitWindow != null)
					{
						m_waitWindow.Close();
						MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
					}
				});
				return;
			}

			// The task has already completed, so this await returns its result immediately.
			foreach (var item in (await result).Items)
			{
				var payloadAV = item["Payload"];
				var seqSortAV = item["SeqSort"];

				if (payloadAV != null && payloadAV.NULL != true)
				{
					count += 1;
					DeviceDBUnit unit = new DeviceDBUnit(count, payloadAV, long.Parse(seqSortAV.N), deviceName);
					dataList.Add(unit);
				}
			}

			lastKeyEvaluated = result.Result.LastEvaluatedKey;
			if (lastKeyEvaluated != null && lastKeyEvaluated.Count > 0)
			{
				// Once the download is stopped, the device is neither cached nor counted.
				if (m_QueryIng == false)
				{
					return;
				}
				
				// Next page, carrying the row count and the accumulated list. It is not awaited,
				// so this call ends here.
				AsyncQueryStartEndday(count, macaddress, startDay, endDay, dataList, deviceName, limit, lastKeyEvaluated);
			}
			else
			{
				//2. 배치 다운로드 부분
				
				if(dataList.Count<=0)
				{
					// A device with no rows still gets the checked icon and an empty cache entry.
					// Selecting it later then shows the no-data label.
					InvokeTreeViewItemImage(macaddress, "true"); //이미지 바궈줌!!
					this.Dispatcher.Invoke(() => _dataManager.CloneData(macaddress, new List<DeviceDBUnit>()));

				}
				else
				{

				InvokeTreeViewItemImage(macaddress, "true"); //이미지 바궈줌!!

				// Sorts the rows by their DeviceTime text, then renumbers No from 1 in that order,
				// replacing the page-order count.
				List<DeviceDBUnit> sortedList = dataList.OrderBy(o => o.DeviceTime).ToList();
				int startIndex = 1;
				foreach (var o in sortedList)
				{
					o.No = startIndex++;
				}

				// The cache is written on the UI thread, where all other readers of _dataManager
				// run.
				this.Dispatcher.Invoke(() => _dataManager.CloneData(macaddress, sortedList));
				}
				// InvokeDownloadProgressBar counts this device on the UI thread and compares the
				// count with _downloadCount to detect the last finished device.
				InvokeDownloadProgressBar();
				// Unchecking the node also removes the device from _checkboxLst; the snapshot in
				// _checkboxLstBackup is not affected.
				InvokeTreeViewItemCheckBoxOff(macaddress);
			}
		}

		/// <summary>
		/// Runs on the UI thread, so increments from parallel tasks do not overlap. With 4 devices,
		/// the second to finish sets the bar to 50 and the text to "2/4".
		/// </summary>
		private void InvokeDownloadProgressBar()
		{
			this.Dispatcher.Invoke(() =>
			{
				_currentDownloadCount++;
				DownloadProgressBar.Value = ((float)_currentDownloadCount / (float)_downloadCount) * 100.0f;
				DownloadProgreeBarTextBlock.Text = string.Format("{0}/{1}", _currentDownloadCount, _downloadCount);
				// On the last device: resets the counters, turns the window back on, closes the
				// wait window, shows and selects the last device in the snapshot, then writes CSV
				// files for every device in the snapshot.
				if (_currentDownloadCount == _downloadCount)
				{
					//초기화
					_currentDownloadCount = 0;
					_downloadCount = 0;
					DownloadProgreeBarTextBlock.Text = "Complete";
					//버튼들 Enable
					excuteButton.IsEnabled = true;

					this.IsEnabled = true;
					m_QueryIng = false;
					if (m_waitWindow != null)
					{
						m_waitWindow.Close();
					}

					// The snapshot is non-empty because tasks only run for checked devices. Its
					// last entry is the device that was checked last.
					Device dev = _checkboxLstBackup[_checkboxLstBackup.Count - 1];

					//마지막 다운로드 duty에 대한 처리
					if (_dataManager.isCheckData(dev.macaddress))
					{
						DeviceDataList.Clear();
						dataGrid.Items.Clear();
						List<DeviceDBUnit> dataList = _dataManager.LoadData(dev.macaddress);

						foreach (var deviceUnit in dataList)
						{
							DeviceDataList.Add(deviceUnit);
							dataGrid.Items.Add(deviceUnit);
						}
					}

					//treeview 선택 이동
					TreeViewItem selectedItem = GetTreeViewItem(dev.macaddress);
					// Selecting the node raises the tree selection handler, which reloads the grid
					// from the cache.
					selectedItem.IsSelected = true;
					selectedItem.Focus();

					AfterDownloadDataBatchSave();
				}
			});
		}

		//batch download 버튼 이벤트 
		private void BatchDownloadButtonOnClick(object sender, RoutedEventArgs e)
		{

			// Same setup as the execute button, without the date order check: counts checked
			// devices, resets their icons, snapshots the list and starts the download.
			_downloadCount = 0;
			_currentDownloadCount = 0;
			DownloadProgressBar.Value = 0.0;

			BatchDownLoadButton.IsEnabled = false;
			excuteButton.IsEnabled = false;
			toCSVButton.IsEnabled = false;

			foreach (KeyValuePair<string, TreeViewItem> item in _treeItemDictionary)
			{
				StackPanel pannel = item.Value.Header as StackPanel;
				int len = pannel.Children.Count;
				for (int j = 0; j < len; j++)
				{
					if (pannel.Children[j] is CheckBox)
					{
						bool? isCheck = (pannel.Children[j] as CheckBox).IsChecked;
						if (isCheck == true)
						{
							_downloadCount++;
							for (int i = 0; i < len; i++)
							{
								if (pannel.Children[i] is Image)
								{
									(pannel.Children[i] as Image).Source = new BitmapImage(new Uri("pack://application:,,,/images/DeviceIconUnChecked_32.png"));
									break;
								}
							}
						}
					}
				}
			}

			DownloadProgreeBarTextBlock.Text = string.Format("{0}/{1}", _currentDownloadCount, _downloadCount);

			m_QueryIng = true;
			_checkboxLstBackup = _checkboxLst.ConvertAll(o => new Device(o));
			BatchDataDownload();
		}

		#endregion

		private async Task AccessTheDynamoAsync(CancellationToken ct)
		{
			DateTime startDate;
			List<Task> downloadTasks = new List<Task>();
			foreach (var dv in _checkboxLst)
			{
				Console.WriteLine("macAddress = " + dv.macaddress);
				// The start is now minus 90 days, or midnight on the creation day when the device
				// is newer. The name joins its parts with "/" rather than "-".
				startDate = DateTime.Now.AddDays(-90);
				if (startDate < DateTime.Parse(dv.createdate))
				{
					DateTime createDT = DateTime.Parse(dv.createdate);
					startDate = DateTime.Parse(string.Format("{0} 00:00:00", createDT.ToShortDateString()));
				}

				string deviceName = dv.homename + "/" + dv.roomname + "/" + dv.devicename;
				var t = new Task(() =>
				{
					AsyncQueryStartEndday(0, dv.macaddress, startDate, DateTime.Now, new List<DeviceDBUnit>(), deviceName);
				});
				downloadTasks.Add(t);

				while (downloadTasks.Count > 0)
				{
					Task firstTask = await Task.WhenAny(downloadTasks);
					downloadTasks.Remove(firstTask);
					await firstTask;
				}
			}

		}


		#region Window Close Event

		/// <summary>
		/// Closes the wait window when the main window closes.
		/// </summary>
		private void Window_Closed(object sender, EventArgs e)
		{
			if (m_waitWindow != null)
			{
				m_waitWindow.Close();
				m_waitWindow = null;
			}
		}

		#endregion




		//UI 시작
		private void LoginMenuItemClicked(object sender, RoutedEventArgs e)
		{
			// Opens the login window modally, passing this window to it.
			LoginWindow loginwindow = new LoginWindow(this);
			loginwindow.ShowDialog();
		}

		private void DownLoadFolderMenuItemClicked(object sender, RoutedEventArgs e)
		{
			//다운로드 폴더 설정하는 윈도우 생성
			DownloadFolderSettingWindow win = new DownloadFolderSettingWindow();
			win.ShowDialog();

			// Refreshes the label after the dialog, which may have changed the saved path.
			SavePathLabel.Content = "Save Path : " + Properties.Settings.Default.DownLoadFolderPath;
		}

		private void SetDownLoadFloderPath(string path)
		{
			// Saves the path so it persists across runs.
			Properties.Settings.Default.DownLoadFolderPath = path;
			Properties.Settings.Default.Save();
		}

		private string GetDownLoadFolderPath()
		{
			return Properties.Settings.Default.DownLoadFolderPath;
		}

		private void MainWindowLoaded(object sender, RoutedEventArgs e)
		{
			// Shows the login window modally and on top as soon as the main window has loaded.
			LoginWindow win = new LoginWindow(this);
			win.Topmost = true;
			win.ShowDialog();
		}

		/// <summary>
		/// DirectoryInfo.Create also creates any missing parent folders, so the whole home, room,
		/// device and month path appears in one call.
		/// </summary>
		private void CreateFolder(string path)
		{
			DirectoryInfo di = new DirectoryInfo(path);
			if (di.Exists == false)
			{
				di.Create();
			}
		}

		//바로 저장 안하고 다운로드 저장 루트 세팅되어 있는 상태임
		private void DataBatchSave()
		{
			// For each checked device with cached rows, writes one file per calendar month under
			// root\home\room\device\yyyyMM\. Each file is written as <day>.csv and then renamed to
			// first-date~last-date.csv. Example: with 100 rows, of which rows 0–59 fall in the
			// first month, the first file gets rows 0–59, tempIndex stops at 60 and the outer loop
			// starts the next month's file at row 60.
			DateTime date = new DateTime();
			string download_root_path = Properties.Settings.Default.DownLoadFolderPath; //다운로드 경로
			string target_path = "";
			string csvFileNmae = "";
			int tempIndex = 0;
			int currentMonth = 0;

			//체크한 만큼 반복
			foreach (var item in _checkboxLst)
			{
				tempIndex = 0;
				// item으로 데이타 불러서 dataManager에 있는지 확인
				if (_dataManager.isCheckData(item.macaddress))
				{
					List<DeviceDBUnit> dataList = _dataManager.LoadData(item.macaddress);
					if (dataList.Count <= 0)
					{
						continue;
					}
					while (true)
					{
						// The month is taken from the first row not yet written, so the folder and
						// the day-number file name follow that row.
						date = DateTime.Parse(dataList[tempIndex].DeviceTime);
						target_path = string.Format("{0}\\{1}\\{2}\\{3}\\{4}{5:D2}\\", download_root_path, item.homename, item.roomname, item.devicename, date.Year, date.Month);
						CreateFolder(target_path);

						currentMonth = date.Month;
						string fileName = date.Day.ToString() + ".csv";
						csvFileNmae = target_path + fileName;
						bool nextMonth = false;
						try
						{
							using (StreamWriter sw = new StreamWriter(csvFileNmae, false, Encoding.Default))
							{
								sw.WriteLine("Device: {0}-{1}-{2}", item.homename, item.roomname, item.devicename);
								sw.WriteLine("SaveDate: {0}", DateTime.Now);
								sw.WriteLine("No, MeasuredTime, ID, PM2.5, PM1.0, CO2, Voc, Temperature, Humidity");
								string macAddress = dataList[0].Id;
								for (; tempIndex < dataList.Count; tempIndex++)
								{
									// On the first row of a new month, the file is closed and
									// renamed and the inner loop breaks with tempIndex on that
									// row. Row tempIndex−1 exists because the first row of each
									// file always matches currentMonth.
									if (currentMonth != DateTime.Parse(dataList[tempIndex].DeviceTime).Month)
									{
										DateTime lastDate = DateTime.Parse(dataList[tempIndex - 1].DeviceTime);
										sw.Close();
										string newFileName = string.Format("{0}~{1}.csv", date.ToString("yyyy-MM-dd"), lastDate.ToString("yyyy-MM-dd"));
										// File.Move fails when the target exists, so an older file
										// with the same range is deleted first.
										if (FileExistCheck(target_path + newFileName))
										{
											File.Delete(target_path + newFileName);
										}
										Rename(target_path, fileName, newFileName); //파일 이름 변경
										nextMonth = true;
										break;
									}
									sw.WriteLine("{0},{1},{2},{3},{4},{5},{6},{7},{8}", dataList[tempIndex].No,
																						dataList[tempIndex].DeviceTime,
																						macAddress,
																						dataList[tempIndex].Pm25,
																						dataList[tempIndex].Pm10,
																						dataList[tempIndex].Co2,
																						dataList[tempIndex].Voc,
																						dataList[tempIndex].Temp,
																						dataList[tempIndex].Humi);
								}

								// Every remaining row was written within this month, so the last
								// file is renamed and the outer loop ends.
								if (!nextMonth)
								{
									DateTime lastDate = DateTime.Parse(dataList[tempIndex - 1].DeviceTime);
									sw.Close();
									string newFileName = string.Format("{0}~{1}.csv", date.ToString("yyyy-MM-dd"), lastDate.ToString("yyyy-MM-dd"));

									if (FileExistCheck(target_path + newFileName))
									{
										File.Delete(target_path + newFileName);
									}

									Rename(target_path, fileName, newFileName);
								}
							}
						}
						catch (Exception ex)
						{
							// A failed write shows its message and skips to the next device.
							MessageBox.Show(this, ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
							break;
						}

						if (!nextMonth)
						{
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Same monthly file layout as DataBatchSave, but it walks the download snapshot, separates
		/// fields with the culture's list separator and adds a PM10 column filled from Pm100. No
		/// restarts at 1 in each file. The snapshot is cleared at the end.
		/// </summary>
		private void AfterDownloadDataBatchSave()
		{
			DateTime date = new DateTime();
			string download_root_path = Properties.Settings.Default.DownLoadFolderPath; //다운로드 경로
			string target_path = "";
			string csvFileNmae = "";
			int tempIndex = 0;
			int currentMonth = 0;

			//체크한 만큼 반복
			foreach (var item in _checkboxLstBackup)
			{
				tempIndex = 0;
				// item으로 데이타 불러서 dataManager에 있는지 확인
				if (_dataManager.isCheckData(item.macaddress))
				{
					List<DeviceDBUnit> dataList = _dataManager.LoadData(item.macaddress);
					if (dataList.Count > 0)
					{
						while (true)
						{
							date = DateTime.Parse(dataList[tempIndex].DeviceTime);
							target_path = string.Format("{0}\\{1}\\{2}\\{3}\\{4}{5:D2}\\", download_root_path, item.homename, item.roomname, item.devicename, date.Year, date.Month);
							CreateFolder(target_path);

							currentMonth = date.Month;
							string fileName = date.Day.ToString() + ".csv";
							csvFileNmae = target_path + fileName;
							// Using the culture's list separator, such as "," for en-US or ";" for
							// de-DE, matches what spreadsheet programs in that culture expect when
							// opening the file.
							string listSeparator = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
							bool nextMonth = false;
							try
							{
								using (StreamWriter sw = new StreamWriter(csvFileNmae, false, Encoding.Default))
								{
									sw.WriteLine("Device: {0}-{1}-{2}", item.homename, item.roomname, item.devicename);
									sw.WriteLine("SaveDate: {0}", DateTime.Now);
									sw.WriteLine("No{0}MeasuredTime{0}ID{0}PM10{0}PM2.5{0}PM1.0{0}CO2{0}Voc{0}Temperature{0}Humidity", listSeparator);

									string macAddress = dataList[0].Id;
									// Per-file counter, so every month's file numbers its rows 1,
									// 2, 3 and so on.
									int no = 1;
									while (tempIndex < dataList.Count)
									{
										if (currentMonth != DateTime.Parse(dataList[tempIndex].DeviceTime).Month)
										{
											DateTime lastDate = DateTime.Parse(dataList[tempIndex - 1].DeviceTime);
											sw.Close();
											string newFileName = string.Format("{0}~{1}.csv", date.ToString("yyyy-MM-dd"), lastDate.ToString("yyyy-MM-dd"));
											if (FileExistCheck(target_path + newFileName))
											{
												File.Delete(target_path + newFileName);
											}
											Rename(target_path, fileName, newFileName); //파일 이름 변경
											nextMonth = true;
											break;
										}

										sw.WriteLine("{0}{10}{1}{10}{2}{10}{3}{10}{4}{10}{5}{10}{6}{10}{7}{10}{8}{10}{9}", no,
																							dataList[tempIndex].DeviceTime,
																							macAddress,
																							dataList[tempIndex].Pm100,
																							dataList[tempIndex].Pm25,
																							dataList[tempIndex].Pm10,
																							dataList[tempIndex].Co2,
																							dataList[tempIndex].Voc,
																							dataList[tempIndex].Temp,
																							dataList[tempIndex].Humi,
																							listSeparator);

										tempIndex += 1; no += 1;
									}

									if (!nextMonth)
									{
										DateTime lastDate = DateTime.Parse(dataList[tempIndex - 1].DeviceTime);
										sw.Close();
										string newFileName = string.Format("{0}~{1}.csv", date.ToString("yyyy-MM-dd"), lastDate.ToString("yyyy-MM-dd"));

										if (FileExistCheck(target_path + newFileName))
										{
											File.Delete(target_path + newFileName);
										}

										Rename(target_path, fileName, newFileName); //파일 이름 변경
									}
								}
							}
							catch (Exception ex)
							{
								MessageBox.Show(this, ex.Message, "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
								break;
							}

							if (!nextMonth)
							{
								break;
							}
						}
					}

				}
			}
			// The snapshot has been used, so it is cleared until the next download takes a new
			// one.
			_checkboxLstBackup.Clear();
		}
		private static bool FileExistCheck(string oldFilePath)
		{
			//파일 존재유무 체크
			if (File.Exists(oldFilePath))
			{
				return true;
			}

			return false;
		}
		/// <summary>
		/// Joins the folder with each name using a backslash. Returns false without moving anything
		/// when the source file is missing.
		/// </summary>
		private static bool Rename(string filePath, string oldFile, string newFile)
		{
			oldFile = filePath + "\\" + oldFile;
			newFile = filePath + "\\" + newFile;
			//파일 존재유무 체크
			if (FileExistCheck(oldFile))
			{
				File.Move(oldFile, newFile); //파일을 이동시킵니다.
				return true;
			}
			else
			{
				return false;
			}   
		}
	}
}
