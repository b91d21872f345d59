# Stand-in for the game's Amazon S3 content store: waits for the store, then puts each <version>/*.json and <version>/requiredVersion.json.
import json, os, sys, time, urllib.request
import boto3

endpoint, resources = sys.argv[1], sys.argv[2]
s3 = boto3.client("s3", endpoint_url=endpoint, region_name="us-east-1",
                  aws_access_key_id="local", aws_secret_access_key="local")
bucket = os.environ.get("BAT_S3_BUCKET", "bat-content")
for _ in range(100):
    try:
        urllib.request.urlopen(endpoint, timeout=1)
        break
    except OSError:
        time.sleep(0.1)
s3.create_bucket(Bucket=bucket)
s3.put_bucket_versioning(Bucket=bucket, VersioningConfiguration={"Status": "Enabled"})
settings = os.path.join(resources, "ProjectSettings.json")
version = json.load(open(settings)).get("version", "1.0.0") if os.path.exists(settings) else "1.0.0"
for folder in sorted(os.listdir(resources)):
    path = os.path.join(resources, folder)
    if not os.path.isdir(path):
        continue
    for name in sorted(os.listdir(path)):
        if name.endswith(".json"):
            s3.upload_file(os.path.join(path, name), bucket, folder + "/" + name)
    s3.put_object(Bucket=bucket, Key=folder + "/requiredVersion.json", Body=json.dumps({"version": version}))
