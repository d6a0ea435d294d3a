"""Starts the program with the README's start command and drives its three jobs over HTTP.

It empties the web root's JsonData folder and database first.
"""
import json, os, shutil, signal, sqlite3, subprocess, time, urllib.request

MAIN = os.path.join(os.path.dirname(os.path.abspath(__file__)), "..")
ROOT = os.path.join(MAIN, "JsonControllers")
DB = os.path.join(ROOT, "App_Data", "Json.db")
FILE = os.path.join(ROOT, "JsonData", "InstagramData.json")


def get(path):
    with urllib.request.urlopen("http://127.0.0.1:8080" + path, timeout=120) as response:
        return response.read().decode()


def sql(query, *args):
    with sqlite3.connect(DB) as db:
        return db.execute(query, args).fetchall()


def test_index_leaves_empty_file():
    assert "ReadInstagramRecord" in get("/Home/Index")
    assert open(FILE).read() == ""


def test_read_instagram_record_stores_new_tag_items():
    get("/Home/ReadInstagramRecord")
    get("/Home/ReadInstagramRecord")
    assert sql("SELECT InstagramId, MediaType, MediaSharedeUrl, UserName, Status FROM Instagrams ORDER BY Id") == [
        ("1003_11", "image", "https://example.com/c3.jpg", "https://www.instagram.com/asha", "Approved"),
        ("1002_12", "video", "https://example.com/b2.mp4", "https://www.instagram.com/ravi", "Approved"),
        ("1001_13", "image", "https://example.com/a1.jpg", "https://www.instagram.com/meera", "Approved"),
        ("0999_15", "carousel", "https://example.com/e5.jpg", "https://www.instagram.com/asha", "Approved"),
        ("0998_16", "image", "https://example.com/d4.jpg", "https://www.instagram.com/ravi", "Approved")]


def test_update_json_exports_approved_rows():
    sql("UPDATE Instagrams SET Status = ? WHERE InstagramId = ?", "Rejected", "1003_11")
    get("/Home/UpdateJson")
    items = json.load(open(FILE))
    assert [(i["Id"], i["InstagramId"], i["Text"]) for i in items] == [
        (1, None, "Parade"), (2, None, "Old fort"), (3, None, "Festival"), (4, None, None)]
    page = get("/")
    assert '<video src="https://example.com/b2.mp4"' in page and "Old fort" in page and '<img src="https://example.com/e5.jpg"' in page and "Flag at dawn" not in page


def test_read_instagram_record_without_api_shows_error():
    subprocess.run(["pkill", "-f", "stubs/instagram_api.py"])
    assert "Some exception occured" in get("/Home/ReadInstagramRecord")


shutil.rmtree(os.path.dirname(FILE), ignore_errors=True)
if os.path.exists(DB):
    os.remove(DB)
server = subprocess.Popen(["bash", os.path.join(MAIN, "start.sh")], start_new_session=True)
passed = failed = 0
try:
    for _ in range(120):
        try:
            get("/Home/Missing")
        except urllib.error.HTTPError as error:
            if error.code == 404:
                break
        except OSError:
            pass
        time.sleep(1)
    for name, test in list(globals().items()):
        if name.startswith("test_"):
            try:
                test()
                passed += 1
            except Exception as error:
                failed += 1
                print("FAILED", name, repr(error))
finally:
    os.killpg(server.pid, signal.SIGTERM)
    server.wait()
print(f"{passed} passed, {failed} failed")
exit(1 if failed else 0)
